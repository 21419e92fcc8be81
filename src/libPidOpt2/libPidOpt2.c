/* libPidOpt2: tunes the PID controller Kr(1+Ti*s)(1+Td*s)/(Ti*s) for the process
   Kp/((1+a*s)(1+b*s)(1+c*s)) with a genetic algorithm, and simulates the unit step responses of
   the tuned loop and of the Kessler (modulus optimum) loop. RTGA calls it through multarg.cs, and
   every matrix passes through libmx. */
#include <math.h>
#include <stdlib.h>
#include <time.h>
#include "matrix.h"

#define NIND 20      /* individuals in a population drawn at random */
#define PCROSS 0.8   /* probability that two parents are recombined */
#define PMUT 0.1     /* probability that a gene is mutated */
#define BAND 0.02    /* settling band around 1 */

typedef struct {
    double a, b, c, Kp;
    double horizon;  /* simulated time, long enough for a sound loop to settle */
} Process;

typedef struct {
    double tt, sigma; /* settling time and overshoot (a fraction) */
    int settled;
    int n;            /* samples kept in t and y */
    double *t, *y;
} Response;

static double scalar(const mxArray *pa) { return mxGetPr(pa)[0]; }

static mxArray *new_scalar(double value)
{
    mxArray *pa = mxCreateDoubleMatrix(1, 1, mxREAL);
    mxGetPr(pa)[0] = value;
    return pa;
}

static mxArray *new_column(const double *values, int n)
{
    mxArray *pa = mxCreateDoubleMatrix(n, 1, mxREAL);
    double *pr = mxGetPr(pa);
    for (int i = 0; i < n; i++)
        pr[i] = values[i];
    return pa;
}

/* Closed loop N(s)/(D(s)+N(s)) with D = Ti*s(1+a*s)(1+b*s)(1+c*s) and N = Kr*Kp(1+Ti*s)(1+Td*s),
   in controllable canonical form: x' = A*x + B*u, y = n0*x1 + n1*x2 + n2*x3. */
static void derivative(const double q[4], const double x[4], double dx[4])
{
    dx[0] = x[1];
    dx[1] = x[2];
    dx[2] = x[3];
    dx[3] = 1.0 - q[0] * x[0] - q[1] * x[1] - q[2] * x[2] - q[3] * x[3];
}

/* Step response from rest, with fourth-order Runge-Kutta steps well inside the loop's fastest
   time constant. Samples up to keep_until are stored in r->t and r->y when keep_until > 0. */
static void simulate(const Process *p, double Kr, double Ti, double Td, double keep_until, Response *r)
{
    double K = Kr * p->Kp;
    double lead = Ti * p->a * p->b * p->c;
    double q[4] = {
        K / lead,
        (Ti + K * (Ti + Td)) / lead,
        (Ti * (p->a + p->b + p->c) + K * Ti * Td) / lead,
        Ti * (p->a * p->b + p->a * p->c + p->b * p->c) / lead
    };
    double num[3] = { K / lead, K * (Ti + Td) / lead, K * Ti * Td / lead };
    /* Fujiwara's bound on the magnitude of the closed loop's poles */
    double bound = 2 * fmax(fmax(fabs(q[3]), sqrt(fabs(q[2]))), fmax(cbrt(fabs(q[1])), pow(fabs(q[0]) / 2, 0.25)));
    double h = 1.0 / (20 * bound);
    double x[4] = { 0, 0, 0, 0 }, k1[4], k2[4], k3[4], k4[4], xs[4];
    double ymax = 0, last_out = 0;

    r->n = 0;
    r->t = r->y = NULL;
    long steps = h > 0 ? (long)(p->horizon / h) : 0;
    int kept = keep_until > 0 ? (int)fmin(keep_until / h + 2, steps + 1) : 0;
    if (kept) {
        r->t = malloc(kept * sizeof(double));
        r->y = malloc(kept * sizeof(double));
        r->t[0] = r->y[0] = 0;
        r->n = 1;
    }
    long k;
    for (k = 1; k <= steps; k++) {
        derivative(q, x, k1);
        for (int i = 0; i < 4; i++) xs[i] = x[i] + h / 2 * k1[i];
        derivative(q, xs, k2);
        for (int i = 0; i < 4; i++) xs[i] = x[i] + h / 2 * k2[i];
        derivative(q, xs, k3);
        for (int i = 0; i < 4; i++) xs[i] = x[i] + h * k3[i];
        derivative(q, xs, k4);
        for (int i = 0; i < 4; i++) x[i] += h / 6 * (k1[i] + 2 * k2[i] + 2 * k3[i] + k4[i]);
        double y = num[0] * x[0] + num[1] * x[1] + num[2] * x[2];
        if (!(fabs(y) < 1e6))
            break; /* unstable */
        if (y > ymax)
            ymax = y;
        if (!(fabs(y - 1) <= BAND))
            last_out = k * h;
        if (k < kept) {
            r->t[k] = k * h;
            r->y[k] = y;
            r->n = k + 1;
        }
    }
    r->sigma = ymax > 1 ? ymax - 1 : 0;
    r->settled = k > steps && last_out < steps * h;
    r->tt = r->settled ? last_out + h : p->horizon;
}

/* Weighted cost of a gain set; one whose loop doesn't settle loses to every other. */
static double cost(const Process *p, const double gene[3], double CSreg, double CTt, const Response *kessler)
{
    Response r;
    simulate(p, gene[0], gene[1], gene[2], 0, &r);
    if (!r.settled)
        return HUGE_VAL;
    return CSreg * r.sigma / kessler->sigma + CTt * r.tt / kessler->tt;
}

static double uniform(void) { return rand() / (RAND_MAX + 1.0); }

static int best_of(const double *J, int n)
{
    int best = 0;
    for (int i = 1; i < n; i++)
        if (J[i] < J[best])
            best = i;
    return best;
}

static int tournament(const double *J, int n)
{
    int i = rand() % n, j = rand() % n;
    return J[i] <= J[j] ? i : j;
}

/* Genetic search over rows (Kr, Ti, Td) of pop, each gene kept within [lo, hi]. The best
   individual passes unchanged to the next generation. Returns the index of the best one. */
static int evolve(const Process *p, double (*pop)[3], int n, int maxgen, const double lo[3], const double hi[3],
                  double CSreg, double CTt, const Response *kessler)
{
    double *J = malloc(n * sizeof(double));
    double (*next)[3] = malloc(n * sizeof *next);

    for (int i = 0; i < n; i++)
        J[i] = cost(p, pop[i], CSreg, CTt, kessler);
    for (int gen = 0; gen < maxgen; gen++) {
        int best = best_of(J, n);
        for (int g = 0; g < 3; g++)
            next[0][g] = pop[best][g];
        for (int i = 1; i < n; i++) {
            const double *p1 = pop[tournament(J, n)], *p2 = pop[tournament(J, n)];
            int cross = uniform() < PCROSS;
            for (int g = 0; g < 3; g++) {
                double v = cross ? p1[g] + (1.5 * uniform() - 0.25) * (p2[g] - p1[g]) : p1[g];
                if (uniform() < PMUT)
                    v += (uniform() - 0.5) * 0.2 * (hi[g] - lo[g]);
                next[i][g] = fmin(fmax(v, lo[g]), hi[g]);
            }
        }
        for (int i = 0; i < n; i++) {
            for (int g = 0; g < 3; g++)
                pop[i][g] = next[i][g];
            J[i] = cost(p, pop[i], CSreg, CTt, kessler);
        }
    }
    int best = best_of(J, n);
    free(J);
    free(next);
    return best;
}

void libPidOpt2Initialize(void)
{
    srand((unsigned)time(NULL) ^ (unsigned)rand());
}

void libPidOpt2Terminate(void)
{
}

/* Compute (inKr, inTi and inTd all 0): a genetic search from Chrom_in when it has three columns,
   else from a random population. Display: the given gains are simulated and Chrom_in is handed
   back. Every result is a new matrix, and the array that each output held is destroyed. */
mxArray *mlfPid_opt2(mxArray **suprareglaj, mxArray **Kr, mxArray **Ti, mxArray **Td, mxArray **Chrom,
                     mxArray **y, mxArray **t, mxArray **yKessler, mxArray **tKessler,
                     mxArray *a, mxArray *b, mxArray *c, mxArray *Kp, mxArray *MAXGEN, mxArray *Chrom_in,
                     mxArray *CSreg, mxArray *CTt, mxArray *minKr, mxArray *minTi, mxArray *minTd,
                     mxArray *maxKr, mxArray *maxTi, mxArray *maxTd, mxArray *inKr, mxArray *inTi, mxArray *inTd)
{
    Process p = { scalar(a), scalar(b), scalar(c), scalar(Kp) };
    p.horizon = 32 * (p.a + p.b + p.c);
    double lo[3] = { scalar(minKr), scalar(minTi), scalar(minTd) };
    double hi[3] = { scalar(maxKr), scalar(maxTi), scalar(maxTd) };
    double gains[3] = { scalar(inKr), scalar(inTi), scalar(inTd) };
    double kessler[3] = { p.a / (2 * p.Kp * p.c), p.a, p.b };
    Response rk, r;
    mxArray **outputs[] = { suprareglaj, Kr, Ti, Td, Chrom, y, t, yKessler, tKessler };

    for (int i = 0; i < 9; i++)
        mxDestroyArray(*outputs[i]);

    simulate(&p, kessler[0], kessler[1], kessler[2], 0, &rk);
    if (gains[0] == 0 && gains[1] == 0 && gains[2] == 0) {
        int from_input = mxGetN(Chrom_in) == 3 && mxGetM(Chrom_in) > 0;
        int n = from_input ? mxGetM(Chrom_in) : NIND;
        double (*pop)[3] = malloc(n * sizeof *pop);
        const double *pr = mxGetPr(Chrom_in);
        for (int i = 0; i < n; i++)
            for (int g = 0; g < 3; g++)
                pop[i][g] = from_input ? fmin(fmax(pr[i + g * n], lo[g]), hi[g]) : lo[g] + uniform() * (hi[g] - lo[g]);
        int best = evolve(&p, pop, n, (int)scalar(MAXGEN), lo, hi, scalar(CSreg), scalar(CTt), &rk);
        *Chrom = mxCreateDoubleMatrix(n, 3, mxREAL);
        for (int i = 0; i < n; i++)
            for (int g = 0; g < 3; g++)
                mxGetPr(*Chrom)[i + g * n] = pop[i][g];
        for (int g = 0; g < 3; g++)
            gains[g] = pop[best][g];
        free(pop);
    } else
        *Chrom = mxDuplicateArray(Chrom_in);

    simulate(&p, gains[0], gains[1], gains[2], 0, &r);
    /* Both responses span the chart's time axis, max(4*tt, 32*c), for either loop. */
    double keep = fmax(fmax(4 * r.tt, 4 * rk.tt), 32 * p.c);
    simulate(&p, gains[0], gains[1], gains[2], keep, &r);
    simulate(&p, kessler[0], kessler[1], kessler[2], keep, &rk);

    *suprareglaj = new_scalar(r.sigma);
    *Kr = new_scalar(gains[0]);
    *Ti = new_scalar(gains[1]);
    *Td = new_scalar(gains[2]);
    *t = new_column(r.t, r.n);
    *y = new_column(r.y, r.n);
    *tKessler = new_column(rk.t, rk.n);
    *yKessler = new_column(rk.y, rk.n);
    free(r.t);
    free(r.y);
    free(rk.t);
    free(rk.y);
    return new_scalar(r.tt);
}
