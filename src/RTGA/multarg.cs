/*
 * Lets managed code run the native routine mlfPid_opt2 from libPidOpt2.dll on double[,] arrays.
 * The constructor initializes the native library and cleanup terminates it, so csMultArg calls
 * belong between the two. csMultArg turns each argument into a native matrix with
 * mxMatrix.getMxArray and passes nine of them by reference and the rest by value. It then copies
 * the matrices back into managed arrays with mxMatrix.getDoubleMatrixM and destroys every native
 * matrix before returning.
 */
using System;
using matlabMatrix;
using System.Runtime.InteropServices;

namespace RTGA {
    public class multarg {
        /// <summary>
        /// The nine ref pointers can be replaced by the routine; the seventeen pointers after them
        /// are passed by value, so the caller's copies of those are not replaced. The returned
        /// pointer is a native matrix that csMultArg keeps in the tt slot and destroys after
        /// copying.
        /// </summary>
        [DllImport("libPidOpt2.dll", EntryPoint="mlfPid_opt2")]
        public static extern IntPtr mlfPid_opt2([In,Out]ref IntPtr suprareglaj, [In,Out]ref IntPtr Kr, [In,Out]ref IntPtr Ti, [In,Out]ref IntPtr Td, [In,Out]ref IntPtr Chrom, [In,Out]ref IntPtr y, [In,Out]ref IntPtr t, [In,Out]ref IntPtr yKessler, [In,Out]ref IntPtr tKessler, IntPtr a, IntPtr b, IntPtr c, IntPtr Kp, IntPtr MAXGEN, IntPtr Chrom_in, IntPtr CSreg, IntPtr CTt, IntPtr minKr, IntPtr minTi, IntPtr minTd, IntPtr maxKr, IntPtr maxTi, IntPtr maxTd, IntPtr inKr, IntPtr inTi, IntPtr inTd);

        /// <summary>
        /// Called by the constructor, so the library is set up before any csMultArg call on the new
        /// instance.
        /// </summary>
        [DllImport("libPidOpt2.dll", EntryPoint="libPidOpt2Initialize")]
        public static extern void libPidOpt2Initialize();

        /// <summary>
        /// Paired with libPidOpt2Initialize: the constructor calls that one and cleanup calls this
        /// one.
        /// </summary>
        [DllImport("libPidOpt2.dll", EntryPoint="libPidOpt2Terminate")]
        public static extern void libPidOpt2Terminate();

        /// <summary>
        /// Construction and library initialization happen together, so an instance is ready for
        /// csMultArg as soon as it exists.
        /// </summary>
        public multarg(){
            libPidOpt2Initialize();
        }

        /// <summary>
        /// Terminates the native library; call it after the last csMultArg, since nothing else in
        /// this class does so.
        /// </summary>
        public void cleanup(){
            libPidOpt2Terminate();
        }
        /// <summary>
        /// Every argument array, tt included, must be non-empty in both dimensions, because
        /// getMxArray throws on an empty one before the native call is reached. The ten ref
        /// parameters come back as new arrays: tt from the routine's return value, the other nine
        /// from its ref outputs.
        /// </summary>
        public void csMultArg([In,Out]ref double[,] tt, [In,Out]ref double[,] suprareglaj, [In,Out]ref double[,] Kr, [In,Out]ref double[,] Ti, [In,Out]ref double[,] Td, [In,Out]ref double[,] Chrom, [In,Out]ref double[,] y, [In,Out]ref double[,] t, [In,Out]ref double[,] yKessler, [In,Out]ref double[,] tKessler, double[,] a, double[,] b, double[,] c, double[,] Kp, double[,] MAXGEN, double[,] Chrom_in, double[,] CSreg, double[,] CTt, double[,] minKr, double[,] minTi, double[,] minTd, double[,] maxKr, double[,] maxTi, double[,] maxTd, double[,] inKr, double[,] inTi, double[,] inTd)
        {
            IntPtr __MATLAB_arr__p__tt;
            IntPtr __MATLAB_arr__p__suprareglaj;
            IntPtr __MATLAB_arr__p__Kr;
            IntPtr __MATLAB_arr__p__Ti;
            IntPtr __MATLAB_arr__p__Td;
            IntPtr __MATLAB_arr__p__Chrom;
            IntPtr __MATLAB_arr__p__a;
            IntPtr __MATLAB_arr__p__b;
            IntPtr __MATLAB_arr__p__c;
            IntPtr __MATLAB_arr__p__Kp;
            IntPtr __MATLAB_arr__p__MAXGEN;
            IntPtr __MATLAB_arr__p__Chrom_in;
            IntPtr __MATLAB_arr__p__y;
            IntPtr __MATLAB_arr__p__CSreg;
            IntPtr __MATLAB_arr__p__CTt;
            IntPtr __MATLAB_arr__p__t;
            IntPtr __MATLAB_arr__p__yKessler;
            IntPtr __MATLAB_arr__p__tKessler;
            IntPtr __MATLAB_arr__p__minKr;
            IntPtr __MATLAB_arr__p__minTi;
            IntPtr __MATLAB_arr__p__minTd;
            IntPtr __MATLAB_arr__p__maxKr;
            IntPtr __MATLAB_arr__p__maxTi;
            IntPtr __MATLAB_arr__p__maxTd;
            IntPtr __MATLAB_arr__p__inKr;
            IntPtr __MATLAB_arr__p__inTi;
            IntPtr __MATLAB_arr__p__inTd;
            // Each call returns a new native matrix holding a column-major copy of the managed
            // values; no conversion depends on another, so their order does not matter.
            __MATLAB_arr__p__tt = matlabMatrix.mxMatrix.getMxArray(tt);
            __MATLAB_arr__p__suprareglaj = matlabMatrix.mxMatrix.getMxArray(suprareglaj);
            __MATLAB_arr__p__Kr = matlabMatrix.mxMatrix.getMxArray(Kr);
            __MATLAB_arr__p__Ti = matlabMatrix.mxMatrix.getMxArray(Ti);
            __MATLAB_arr__p__t = matlabMatrix.mxMatrix.getMxArray(t);
            __MATLAB_arr__p__Td = matlabMatrix.mxMatrix.getMxArray(Td);
            __MATLAB_arr__p__Chrom = matlabMatrix.mxMatrix.getMxArray(Chrom);
            __MATLAB_arr__p__a = matlabMatrix.mxMatrix.getMxArray(a);
            __MATLAB_arr__p__b = matlabMatrix.mxMatrix.getMxArray(b);
            __MATLAB_arr__p__c = matlabMatrix.mxMatrix.getMxArray(c);
            __MATLAB_arr__p__Kp = matlabMatrix.mxMatrix.getMxArray(Kp);
            __MATLAB_arr__p__MAXGEN = matlabMatrix.mxMatrix.getMxArray(MAXGEN);
            __MATLAB_arr__p__Chrom_in = matlabMatrix.mxMatrix.getMxArray(Chrom_in);
            __MATLAB_arr__p__y = matlabMatrix.mxMatrix.getMxArray(y);
            __MATLAB_arr__p__CSreg = matlabMatrix.mxMatrix.getMxArray(CSreg);
            __MATLAB_arr__p__CTt = matlabMatrix.mxMatrix.getMxArray(CTt);
            __MATLAB_arr__p__yKessler = matlabMatrix.mxMatrix.getMxArray(yKessler);
            __MATLAB_arr__p__tKessler = matlabMatrix.mxMatrix.getMxArray(tKessler);
            __MATLAB_arr__p__minKr = matlabMatrix.mxMatrix.getMxArray(minKr);
            __MATLAB_arr__p__minTi = matlabMatrix.mxMatrix.getMxArray(minTi);
            __MATLAB_arr__p__minTd = matlabMatrix.mxMatrix.getMxArray(minTd);
            __MATLAB_arr__p__maxKr = matlabMatrix.mxMatrix.getMxArray(maxKr);
            __MATLAB_arr__p__maxTi = matlabMatrix.mxMatrix.getMxArray(maxTi);
            __MATLAB_arr__p__maxTd = matlabMatrix.mxMatrix.getMxArray(maxTd);
            __MATLAB_arr__p__inKr = matlabMatrix.mxMatrix.getMxArray(inKr);
            __MATLAB_arr__p__inTi = matlabMatrix.mxMatrix.getMxArray(inTi);
            __MATLAB_arr__p__inTd = matlabMatrix.mxMatrix.getMxArray(inTd);
            // The results come back through the ref pointers and the return value, so the pointers
            // set before the call are replaced: the routine destroys the arrays that the ref pointers
            // held, and the one made for tt is destroyed here.
            matlabMatrix.mxMatrix.mxDestroyArray(__MATLAB_arr__p__tt);
            // After this line the nine ref pointers name the routine's result matrices and the tt
            // slot holds its return value, so every local pointer names an array that the final
            // loop has to destroy.
            __MATLAB_arr__p__tt = mlfPid_opt2(ref  __MATLAB_arr__p__suprareglaj, ref  __MATLAB_arr__p__Kr, ref  __MATLAB_arr__p__Ti, ref  __MATLAB_arr__p__Td, ref  __MATLAB_arr__p__Chrom, ref  __MATLAB_arr__p__y, ref  __MATLAB_arr__p__t, ref  __MATLAB_arr__p__yKessler, ref  __MATLAB_arr__p__tKessler, __MATLAB_arr__p__a, __MATLAB_arr__p__b, __MATLAB_arr__p__c, __MATLAB_arr__p__Kp, __MATLAB_arr__p__MAXGEN, __MATLAB_arr__p__Chrom_in, __MATLAB_arr__p__CSreg, __MATLAB_arr__p__CTt, __MATLAB_arr__p__minKr, __MATLAB_arr__p__minTi, __MATLAB_arr__p__minTd, __MATLAB_arr__p__maxKr, __MATLAB_arr__p__maxTi, __MATLAB_arr__p__maxTd, __MATLAB_arr__p__inKr, __MATLAB_arr__p__inTi, __MATLAB_arr__p__inTd);
            // Each result is copied into a new managed array with the same M-by-N shape, and then
            // every array is destroyed.
            tt = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__tt);
            // Each managed parameter from here on is replaced by a new array rather than filled in
            // place, so a caller still holding the old array object keeps the old values.
            suprareglaj = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__suprareglaj);
            Kr = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__Kr);
            Ti = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__Ti);
            Td = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__Td);
            Chrom = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__Chrom);
            y = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__y);
            t = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__t);
            CSreg = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__CSreg);
            CTt = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__CTt);
            yKessler = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__yKessler);
            tKessler = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__tKessler);
            minKr = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__minKr);
            minTi = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__minTi);
            minTd = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__minTd);
            maxKr = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__maxKr);
            maxTi = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__maxTi);
            maxTd = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__maxTd);
            inKr = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__inKr);
            inTi = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__inTi);
            inTd = matlabMatrix.mxMatrix.getDoubleMatrixM(__MATLAB_arr__p__inTd);
            // Destroys all twenty-seven native matrices, including the returned one and the nine
            // set by the call. It comes after the copies above because getDoubleMatrixM reads the
            // data these pointers hold, and that data is gone once they are destroyed.
            foreach (IntPtr pa in new IntPtr[] { __MATLAB_arr__p__tt, __MATLAB_arr__p__suprareglaj, __MATLAB_arr__p__Kr, __MATLAB_arr__p__Ti, __MATLAB_arr__p__Td, __MATLAB_arr__p__Chrom, __MATLAB_arr__p__a, __MATLAB_arr__p__b, __MATLAB_arr__p__c, __MATLAB_arr__p__Kp, __MATLAB_arr__p__MAXGEN, __MATLAB_arr__p__Chrom_in, __MATLAB_arr__p__y, __MATLAB_arr__p__CSreg,
                                             __MATLAB_arr__p__CTt, __MATLAB_arr__p__t, __MATLAB_arr__p__yKessler, __MATLAB_arr__p__tKessler, __MATLAB_arr__p__minKr, __MATLAB_arr__p__minTi, __MATLAB_arr__p__minTd, __MATLAB_arr__p__maxKr, __MATLAB_arr__p__maxTi, __MATLAB_arr__p__maxTd, __MATLAB_arr__p__inKr, __MATLAB_arr__p__inTi, __MATLAB_arr__p__inTd })
                matlabMatrix.mxMatrix.mxDestroyArray(pa);
        }
    }
}
