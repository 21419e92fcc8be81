/* Stand-in for MATLAB's matrix library (libmx), which can't be had here: real double matrices
   only, stored column by column, so element (i, j) of an M-by-N matrix is pr[i + j*M]. */
#include <stdlib.h>
#include <string.h>
#include "matrix.h"

struct mxArray_tag {
    int m, n;
    double *pr;
};

/* A new M-by-N matrix of zeros; only real matrices are made, whatever the flag. */
mxArray *mxCreateDoubleMatrix(int m, int n, mxComplexity flag)
{
    mxArray *pa = malloc(sizeof *pa);
    pa->m = m;
    pa->n = n;
    pa->pr = calloc((size_t)m * n + 1, sizeof(double));
    return pa;
}

int mxGetM(const mxArray *pa) { return pa->m; }

int mxGetN(const mxArray *pa) { return pa->n; }

double *mxGetPr(const mxArray *pa) { return pa->pr; }

/* The matrix takes the caller's block as its data; the block it had is not freed. */
void mxSetPr(mxArray *pa, double *pr) { pa->pr = pr; }

/* The copy owns a block of its own, so the original's data may be freed after this. */
mxArray *mxDuplicateArray(const mxArray *pa)
{
    mxArray *copy = mxCreateDoubleMatrix(pa->m, pa->n, mxREAL);
    memcpy(copy->pr, pa->pr, (size_t)pa->m * pa->n * sizeof(double));
    return copy;
}

/* Frees the matrix and the block it holds; a null pointer is let be. */
void mxDestroyArray(mxArray *pa)
{
    if (pa) {
        free(pa->pr);
        free(pa);
    }
}

mxClassID mxGetClassID(const mxArray *pa) { return mxDOUBLE_CLASS; }
