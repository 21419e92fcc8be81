/*
 * Exposes MATLAB mx C API functions from libmx.dll to managed code and adds helpers that move
 * double matrices between native mxArray pointers and .NET arrays. Native matrices store their
 * elements column by column while the helpers build row-major C# arrays, so every copy maps flat
 * index j*rows+i to row i, column j. getMxArray turns a 2-D array or a single double into a jagged
 * array and builds the native matrix from that. getDoubleMatrixM goes the other way through
 * getDoubleMatrix. Each pointer a getMxArray overload returns is a new native matrix that the
 * caller releases with mxDestroyArray, as csMultArg does.
 */
using System;
using System.Runtime.InteropServices;

namespace matlabMatrix
{
    /// <summary>
    /// ClassInterfaceType.None stops COM from generating a class interface for this type; all of
    /// its methods are static.
    /// </summary>
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    public class mxMatrix
    {
        /// <summary>
        /// Members are numbered from zero in declaration order, so mxCHAR_CLASS is 4 and
        /// mxDOUBLE_CLASS is 6. mxGetClassID's native integer is read straight into this enum, so
        /// the order has to match the library's numbering.
        /// </summary>
        public enum mxClassID {
                    mxUNKNOWN_CLASS = 0,
                    mxCELL_CLASS,
                    mxSTRUCT_CLASS,
                    mxOBJECT_CLASS,
                    mxCHAR_CLASS,
                    mxSPARSE_CLASS,
                    mxDOUBLE_CLASS,
                    mxSINGLE_CLASS,
                    mxINT8_CLASS,
                    mxUINT8_CLASS,
                    mxINT16_CLASS,
                    mxUINT16_CLASS,
                    mxINT32_CLASS,
                    mxUINT32_CLASS,
                    mxINT64_CLASS,
                    mxUINT64_CLASS,
                    mxFUNCTION_CLASS,
                    mxOPAQUE_CLASS
        };
        /// <summary>
        /// mxREAL is 0 and mxCOMPLEX is 1; getMxArray only requests mxREAL matrices.
        /// </summary>
        public enum mxComplexity {mxREAL = 0,mxCOMPLEX};

        #region Wrappers for mx*.dll

        /// <summary>
        /// Dimensions are marshaled as 32-bit int; the helpers below read M and N through these
        /// calls to size and reshape every copy.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int mxGetM(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void mxSetM(IntPtr pa, int m);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int mxGetN(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void mxSetN(IntPtr pa, int n);

        /// <summary>
        /// UnmanagedType.I1 marshals the result as a single byte instead of the default four-byte
        /// Win32 BOOL, and every bool-returning import here uses it.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool mxIsEmpty(IntPtr pa);

        /// <summary>
        /// Returns the address of the real data block; the helpers read or write rows*cols doubles
        /// there, in column-major order.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr mxGetPr(IntPtr pa);

        /// <summary>
        /// getMxArray allocates a matrix with this and then temporarily swaps its data block for
        /// one it filled itself.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr mxCreateDoubleMatrix(int m, int n,
                                                        mxComplexity flag);

        /// <summary>
        /// Releases a native matrix; it is used for the matrices made by getMxArray and for those
        /// returned by the native routine.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void mxDestroyArray(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void mxGetNChars(IntPtr pa, System.Text.StringBuilder buf, int nChars);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int mxGetString(IntPtr pa, System.Text.StringBuilder buf, int buflen);

        /// <summary>
        /// With no CharSet given on the DllImport, str is marshaled as an ANSI string.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr mxCreateString(string str);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr mxCreateStringFromNChars(string str, int n);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static mxClassID mxGetClassID(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr mxCreateCellMatrix(int m, int n);

        /// <summary>
        /// getMxArray relies on this to get a matrix with its own data copy, independent of the
        /// temporary buffer it swapped in.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr mxDuplicateArray(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void mxSetCopyInCell(IntPtr pa ,int i, IntPtr value);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static double mxGetEps();

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static double mxGetInf();

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static double mxGetNaN();

        /// <summary>
        /// mxIsFinite, mxIsInf and mxIsNaN take the value itself, not an array pointer.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool mxIsFinite(double x);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool mxIsInf(double x);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool mxIsNaN(double x);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr mxGetClassName(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static bool mxIsClass(IntPtr pa, string name);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static void mxSetCell(IntPtr pa, int i, IntPtr value);
        
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr mxGetCell(IntPtr pa, int i);

        /// <summary>
        /// Returns the element count as a 32-bit int, like mxGetM and mxGetN.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static int  mxGetNumberOfElements(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static  void  mxSetPi(IntPtr pa, IntPtr pi);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsComplex(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsDouble(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsSingle(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsLogical(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsInt8(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsUint8(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsInt16(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsUint16(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsInt32(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsUint32(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsInt64(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsUint64(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static  IntPtr  mxGetPi(IntPtr pa);

        /// <summary>
        /// Replaces a matrix's data pointer without copying; getMxArray calls it twice, first to
        /// lend a block from AllocHGlobal and then to restore the original block.
        /// </summary>
        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static  void  mxSetPr(IntPtr pa, IntPtr pr);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsNumeric(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsCell(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsChar(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsSparse(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsStruct(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsOpaque(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        public extern static  bool  mxIsFunctionHandle(IntPtr pa);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static  void mxSetName(IntPtr pa, string s);

        [DllImport("libmx.dll", CallingConvention = CallingConvention.Cdecl)]
        public extern static IntPtr mxGetName(IntPtr pa);

        #endregion

        #region helper functions
        /// <summary>
        /// Returns a jagged array of M rows, each N long, copied from the matrix's real data. An
        /// empty matrix yields null.
        /// </summary>
        public static Double [][] getDoubleMatrix(IntPtr pa)
        {
            int cols, rows, i;
            rows = mxGetM(pa);
            cols = mxGetN(pa);
            

              // A zero dimension returns before mxGetPr is read, so callers have to handle null;
              // getDoubleMatrixM does so.
              if ((cols == 0) || (rows == 0))
              {
                  return null;
              }
              else
              {
                  Double[][] dblSystemArray = new Double[rows][];
                  Double[] dblArr = new Double[cols * rows];
                  IntPtr pValue_mx;
                  pValue_mx = mxGetPr(pa);

                  // Copies all rows*cols doubles in one pass; the native block holds them column
                  // after column.
                  Marshal.Copy(pValue_mx, dblArr, 0, rows*cols);

                 for (i = 0; i < rows; i++)
                  {
                      dblSystemArray[i] = new Double[cols];
                      // Column-major lookup: in a 2-by-3 matrix, row 1, column 2 is at flat index
                      // 2*2+1 = 5.
                      for (int j = 0; j < cols; j++)
                          dblSystemArray[i][j] = dblArr[j * rows + i];
                  }
                  return dblSystemArray;
              }
        }
        /// <summary>
        /// Same layout as getDoubleMatrix, but in a rectangular [M, N] array. An empty matrix
        /// yields an empty array of its shape.
        /// </summary>
        public static Double[,] getDoubleMatrixM(IntPtr pa)
        {
            Double[][] dblSystemArray = getDoubleMatrix(pa);
            // getDoubleMatrix returns null only when M or N is zero, so this builds an array of
            // that empty shape; for example, a 0-by-3 matrix gives new double[0, 3].
            if (dblSystemArray == null)
                return new Double[mxGetM(pa), mxGetN(pa)];
            int rows = dblSystemArray.Length;
            // Row 0 exists here because zero rows produced null above, and every row was created
            // with the same cols length.
            int cols = dblSystemArray[0].Length;
            Double[,] dblMArr = new Double[dblSystemArray.Length, dblSystemArray[0].Length];
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                    dblMArr[i, j] = dblSystemArray[i][j];
            }
            return dblMArr;
        }
        /// <summary>
        /// Returns null for a matrix that is not char class or that has a zero dimension. Otherwise
        /// it reads rows*cols characters from the data block with Marshal.PtrToStringAuto, which on
        /// Windows reads two-byte characters. A 2-by-3 char matrix thus yields six characters taken
        /// column by column.
        /// </summary>
        public static String getStringMatrix(IntPtr pa)
        {
            int cols, rows;
            if ( mxGetClassID(pa) != mxClassID.mxCHAR_CLASS )
                return null;
            rows = mxGetM(pa);
            cols = mxGetN(pa);
            if ((cols == 0) || (rows == 0))
            {
              return null;
            }
            else
            {
                String str;
                IntPtr pValue_mx;
                pValue_mx = mxGetPr(pa);
                
                str = Marshal.PtrToStringAuto(pValue_mx,rows*cols);
           
                return str;
            }
        }
        /// <summary>
        /// Takes cols from row 0, so rows longer than row 0 are cut to its length and shorter ones
        /// throw IndexOutOfRangeException. An empty outer array throws at dblSystemArray[0].
        /// </summary>
        public static IntPtr getMxArray(Double[][] dblSystemArray)
        {
            Double[] dblArr;
            IntPtr pa = new IntPtr(0), pa_mx = new IntPtr(0);
            IntPtr pValue_mx;



            int cols, rows;

            rows = dblSystemArray.Length;
            cols = dblSystemArray[0].Length;
            // An exception from the native allocator is caught here and turned into a zero
            // pointer.
            try
            {
                pa_mx = mxCreateDoubleMatrix(rows, cols, mxComplexity.mxREAL);
            }
            catch
            {
                return new IntPtr(0);
            }

            
            dblArr = new Double[cols * rows];
            // Writes the row-major input in column-major order: in a 3-by-2 array, element [0][1]
            // lands at flat index 1*3+0 = 3.
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                    dblArr[j * rows + i] = dblSystemArray[i][j];
            }

            // The block size is the element count times the size of a double, 8 bytes. dblArr[0]
            // is read only for that size, so an input with zero columns throws here.
            pValue_mx = Marshal.AllocHGlobal(dblArr.Length * Marshal.SizeOf(dblArr[0]));
            Marshal.Copy(dblArr, 0, pValue_mx, dblArr.Length);
            // The matrix's own data pointer is kept so it can be restored later. mxDestroyArray
            // then frees the block that mxCreateDoubleMatrix allocated, and FreeHGlobal frees the
            // one from AllocHGlobal.
            IntPtr pOriginal_mx = mxGetPr(pa_mx);
            mxSetPr(pa_mx, pValue_mx);

            /* matlab gets upset with this method so we have to */
            /* insert in a copy before freeing the passed array */
            pa = mxDuplicateArray(pa_mx);
            // Only the duplicate pa is returned: pa_mx gets back the block it was made with and
            // is destroyed with it.
            Marshal.FreeHGlobal(pValue_mx);
            mxSetPr(pa_mx, pOriginal_mx);
            mxDestroyArray(pa_mx);

            // The duplicate holds its own copy of the data, so it does not depend on pValue_mx
            // after the free above.
            return pa;

        }

        /// <summary>
        /// Each C# row becomes one jagged row, so an array that is empty in either
        /// dimension throws in the jagged overload.
        /// </summary>
        public static IntPtr getMxArray(Double[,] dblSystemArray)
        {
            
            Double[][] dblSystemArray2;

            int cols, rows;
            // Each extent is upper bound minus lower bound plus one; bounds 0..2 give 3. The copy
            // below indexes from 0, which matches arrays created with new double[m, n].
            cols = dblSystemArray.GetUpperBound(1) - dblSystemArray.GetLowerBound(1) + 1;
            rows = dblSystemArray.GetUpperBound(0) - dblSystemArray.GetLowerBound(0) + 1;

            dblSystemArray2 = new Double[rows][];
            for (int i = 0; i < rows; i++)
                dblSystemArray2[i] = new Double[cols];
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                    dblSystemArray2[i][j] = dblSystemArray[i, j];
            }

            return getMxArray(dblSystemArray2);
        }
            
        /// <summary>
        /// Wraps one value as a 1-by-1 jagged array, so the result is a 1-by-1 native matrix that
        /// the caller owns.
        /// </summary>
        public static IntPtr getMxArray(Double dblSystemDouble)
        {
            IntPtr pa = new IntPtr();
            Double[][] dblSystemArray = new Double[1][];
            dblSystemArray[0] = new Double[1];
            dblSystemArray[0][0] = dblSystemDouble;

            
            pa = getMxArray(dblSystemArray);
            
            return pa;
        }

        #endregion     


    }

}
