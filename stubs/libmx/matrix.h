/* Stand-in for MATLAB's matrix library (libmx), which can't be had here: real M-by-N double
   matrices stored column by column, with only the members that matlabMatrix.mxMatrix and
   libPidOpt2 call. Sizes are int, as the callers in matlabMatrix pass them. */
#ifndef MATRIX_H
#define MATRIX_H

/* Numbered as matlabMatrix.mxMatrix.mxClassID; every array here is a double matrix. */
typedef enum { mxDOUBLE_CLASS = 6 } mxClassID;
typedef enum { mxREAL = 0, mxCOMPLEX } mxComplexity;
typedef struct mxArray_tag mxArray;

mxArray *mxCreateDoubleMatrix(int m, int n, mxComplexity flag);
int mxGetM(const mxArray *pa);
int mxGetN(const mxArray *pa);
double *mxGetPr(const mxArray *pa);
void mxSetPr(mxArray *pa, double *pr);
mxArray *mxDuplicateArray(const mxArray *pa);
void mxDestroyArray(mxArray *pa);
mxClassID mxGetClassID(const mxArray *pa);

#endif
