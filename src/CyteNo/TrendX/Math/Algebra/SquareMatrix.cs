namespace CyteNo.TrendX.Math.Algebra
{
    using CyteNo.TrendX.Math.Geometry;

    using System;

    #region 정방(strict square) 행렬 자료 구조 정의

    /// <summary>
    /// 정방(strict square) 행렬을 표현하고, 행렬 대수 연산을 정의합니다.
    /// </summary>
    /// <remarks>
    ///   === <br />
    /// 
    ///   <정방 행렬이란> <br />
    /// 
    ///   ① 행의 수가 열의 수와 같은 직사각형 행렬을 <br />
    ///   정방(square) 행렬라고 한다. <br />
    ///   ② 행렬의 크기(size)는 행의 수(또는 열의 수)를 말한다. <br />
    /// 
    ///   === <br />
    /// 
    ///   <정방 행렬의 저장 방식> <br />
    /// 
    ///   ① 정방 행렬을 표현하기 위해 2차원 배열을 사용한다. <br />
    ///   ② 행렬의 각 요소(element)는 type double을 사용한다. <br />
    ///   ③ 첫 번째 배열 인덱스는 행의 위치 수를 기준으로 한다. <br />
    ///   ④ 두 번째 배열 인덱스는 열의 위치 수를 기준으로 한다. <br />
    /// 
    ///   === <br />
    /// </remarks>
    public class SquareMatrix
    {
        #region 멤버 변수 정의

        /// <summary>
        /// 정방 행렬의 차수를 표현하는 값입니다.
        /// </summary>
        private int order;

        /// <summary>
        /// 정방 행렬의 요소(element)를 표현하기 위한 배열입니다.
        /// </summary>
        /// <remarks>
        ///     === <br />
        /// 
        ///   ① 첫 번째 배열 인덱스는 행의 위치 수를 기준으로 한다. <br />
        ///   ② 두 번째 배열 인덱스는 열의 위치 수를 기준으로 한다. <br />
        /// 
        ///   === <br />
        /// </remarks>
        private double[,] elements;
        
        #endregion

        #region 속성 정의

        /// <summary>
        ///  행렬의 크기(size)는 행의 수(또는 열의 수)를 나타냅니다.
        /// </summary>
        /// <returns>행렬의 크기(size)</returns>
        public int Size => order;

        /// <summary>
        ///  행렬의 데이터가 유효한지 여부를 나타냅니다.
        /// </summary>
        public bool IsValid => (0 < order && elements != null && elements.Length == order * order);

        /// <summary>
        /// 행렬의 행렬식이 0이 아닌지 여부를 나타냅니다.
        /// </summary>
        public bool IsRegular => Inverse() != null;

        /// <summary>
        /// 행렬의 모든 요소가 0인 지 여부를 나타냅니다.
        /// </summary>
        public bool IsZero
        {
            get
            {
                // An invalid matrix is never reported as zero, even though it has no nonzero
                // entries.
                if (IsValid == false)
                {
                    return false;
                }

                for (int rowValue = 0; rowValue < order; rowValue++)
                {
                    for (int columnValue = 0; columnValue < order; columnValue++)
                    {
                        // Each entry is compared within RealType.IsTiny tolerance, not exactly, so
                        // rounding residue still counts as zero.
                        if (RealType.IsTiny(elements[rowValue, columnValue])
                            == false)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// 행렬이 단위행렬일 경우 true가 나타납니다.
        /// </summary>
        public bool IsIdentity
        {
            get
            {
                if (IsValid == false)
                {
                    return false;
                }

                for (int rowValue = 0; rowValue < order; rowValue++)
                {
                    for (int columnValue = 0; columnValue < order; columnValue++)
                    {
                        if (rowValue == columnValue)
                        {
                            // Diagonal entries are tested by their distance from 1, and
                            // off-diagonal entries by their distance from 0, using the same
                            // tolerance.
                            if (RealType.IsTiny(elements[rowValue, columnValue] - 1)
                                == false)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (RealType.IsTiny(elements[rowValue, columnValue])
                                == false)
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// 행렬의 대각 요소(diagonal) - 주 대각선(leading diagonal) - 의 합을 나타내는 값입니다.
        /// </summary>
        /// <returns>주 대각선(leading diagonal)의 값</returns>
        public double Trace
        {
            get
            {
                // An invalid matrix reports a trace of 0. For example, the 2×2 matrix with rows 1,
                // 2 and 3, 4 has trace 1 + 4 = 5.
                if (IsValid == false)
                {
                    return 0;
                }

                double result = 0;

                for (int i = 0; i < order; i++)
                {
                    result += elements[i, i];
                }

                return result;
            }
        }

        /// <summary>
        /// 행렬의 요소(element)를 속성으로 지정합니다.
        /// </summary>
        /// <param name="indexRow">행의 위치</param>
        /// <param name="indexColumn">열의 위치</param>
        public double this[int indexRow, int indexColumn]
        {
            get
            {
                // Indices out of range, or a matrix with no storage, read as 0 instead of
                // throwing. Row and column operations built on this indexer inherit that
                // behaviour.
                if (indexRow < 0 || indexColumn < 0
                    || order <= indexRow || order <= indexColumn
                    || elements == null)
                {
                    return 0;
                }

                return elements[indexRow, indexColumn];
            }
            set
            {
                // Writes out of range are silently dropped, so a bad index in a row operation
                // leaves the matrix unchanged.
                if (indexRow < 0 || indexColumn < 0
                    || order <= indexRow || order <= indexColumn
                    || elements == null)
                {
                    return;
                }

                elements[indexRow, indexColumn] = value;
            }
        }

        #endregion

        #region 생성자 정의

        /// <summary>
        /// (기본) 클래스 <c>SquareMatrix</c> ... <br />
        /// 특정 <c>size</c>만큼의 행렬 크기로, 모든 요소가 '0'인 정방 행렬을 생성합니다.
        /// </summary>
        /// <param name="size">정방 행렬의 크기(size)</param> 
        public SquareMatrix(int size)
        {
            // A size of zero or less leaves order at 0 and elements null, so IsValid is false and
            // every operation that checks it returns null, false or 0.
            if (size <= 0)
            {
                return;
            }

            this.order = size;
            this.elements = new double[size, size];
        }

        /// <summary>
        /// (재정의) 클래스 <c>SquareMatrix</c> ... <br />
        /// 특정 <c>size</c>만큼의 행렬 크기로, 사용자의 <c>contents</c>에 대한 정방 행렬을 생성합니다.
        /// </summary>
        /// <param name="size">정방 행렬의 크기(size)</param> 
        /// <param name="contents">정방 행렬의 요소(element)를 표현하기 위한 배열</param> 
        public SquareMatrix(int size, double[,] contents)
        {
            if (size <= 0)
            {
                return;
            }

            // When contents is null the instance is left invalid, with order 0. Otherwise contents
            // must be at least size by size, or the copy loop throws IndexOutOfRangeException.
            if (contents != null)
            {
                this.order = size;
                this.elements = new double[size, size];

                for (int rowValue = 0; rowValue < size; rowValue++)
                {
                    for (int columnValue = 0; columnValue < size; columnValue++)
                    {
                        // Elements are copied, so later changes to contents do not affect the
                        // matrix.
                        this.elements[rowValue, columnValue]
                            = contents[rowValue, columnValue];
                    }
                }
            }
        }

        /// <summary>
        /// (복제) 클래스 <c>SquareMatrix</c> ... <br />
        /// 사용자의 <c>matrix</c>와 같은 정방 행렬을 복제합니다.
        /// </summary>
        /// <param name="matrix">정방 행렬</param> 
        public SquareMatrix(SquareMatrix matrix)
        {
            // A null source gives an invalid, empty matrix instead of throwing.
            if (matrix != null)
            {
                this.order = matrix.Size;
                this.elements = new double[matrix.Size, matrix.Size];

                for (int rowValue = 0; rowValue < order; rowValue++)
                {
                    for (int columnValue = 0; columnValue < order; columnValue++)
                    {
                        // Reading goes through the indexer, so a source with no storage copies as
                        // zeros.
                        this.elements[rowValue, columnValue]
                            = matrix[rowValue, columnValue];
                    }
                }
            }
        }

        #endregion

        #region 메서드 정의

        /// <summary>
        /// 정방 행렬의 복제(clone)를 수행합니다.
        /// </summary>
        public SquareMatrix Clone()
        {
            return new SquareMatrix(this);
        }

        /// <summary>
        /// 정적 메소드(static method) 정방 행렬의 복제(clone)를 수행합니다.
        /// </summary>
        public static SquareMatrix Clone(SquareMatrix matrix)
        {
            return new SquareMatrix(matrix);
        }

        /// <summary>
        /// 정방 행렬 ... <br />
        /// 행렬의 크기가 <c>size</c>만큼일 때, 모든 <b>원소(element)의 값이 '0'인 영행렬</b>을 생성합니다.
        /// </summary>        
        /// <returns>모든 원소(element)의 값이 '0'인 영행렬</returns>
        public static SquareMatrix Zero(int size)
        {
            if (size <= 0)
            {
                return null;
            }

            double[,] data = new double[size, size];

            for (int rowValue = 0; rowValue < size; rowValue++)
            {
                for (int columnValue = 0; columnValue < size; columnValue++)
                {
                    data[rowValue, columnValue] = 0;
                }
            }

            return new SquareMatrix(size, data);
        }

        /// <summary>
        /// 정방 행렬 ... <br />
        /// 행렬의 크기가 <c>size</c>만큼일 때, 주대각(leading diagonal)의 모든 원소(element) 값이 '1'이고 <br />
        /// 나머지 원소(element) 값이 '0'인 <b>단위 정방 행렬(identity matrix)을 생성합니다.</b>
        /// </summary>
        /// <returns>정방 행렬</returns>
        public static SquareMatrix Identity(int size)
        {
            if (size <= 0)
            {
                return null;
            }

            double[,] data = new double[size, size];

            for (int rowValue = 0; rowValue < size; rowValue++)
            {
                for (int columnValue = 0; columnValue < size; columnValue++)
                {
                    if (rowValue == columnValue)
                    {
                        data[rowValue, columnValue] = 1;
                    }
                    else
                    {
                        data[rowValue, columnValue] = 0;
                    }
                }
            }

            return new SquareMatrix(size, data);
        }

        /// <summary>
        /// 행렬의 역행렬(inverse matrix)를 생성합니다.
        /// </summary>
        /// <returns>역행렬(inverse matrix)</returns>
        public SquareMatrix Inverse()
        {
            // Clone keeps this matrix unchanged, because the static overload rewrites its argument
            // row by row during elimination.
            return Inverse(Clone());
        }

        /// <summary>
        /// (재정의) 정적 메소드(static method) 행렬의 역행렬(inverse matrix)를 생성합니다.
        /// </summary>
        public static SquareMatrix Inverse(SquareMatrix matrix)
        {
            // The static overload works on the matrix it is given and reduces it towards the
            // identity in place, so callers that need their matrix afterwards must pass a copy, as
            // the instance Inverse does through Clone.
            if (matrix.IsValid == false)
            {
                return null;
            }

            // Every row operation applied to the working matrix is also applied to this identity.
            // When the working matrix becomes the identity, this one holds the inverse.
            SquareMatrix inverseMatrix = Identity(matrix.Size);

            double pivot;
            int? newRowIndex;

            for (int columnIndex = 0;
                columnIndex < matrix.Size; columnIndex++)
            {
                // The pivot for column k is taken from the diagonal. Because earlier steps have
                // cleared the other entries of earlier columns, a row swap is only needed when
                // this entry is near zero.
                pivot = matrix[columnIndex, columnIndex];

                if (RealType.IsTiny(pivot))
                {
                    // Only rows below the current one are searched, because rows above already
                    // hold a leading 1 in an earlier column, and swapping them in would undo that
                    // work.
                    pivot = GaussJordanEliminationMethod_SearchNewPivot(matrix, columnIndex, out newRowIndex);

                    // No row below has a usable entry in this column, so the column cannot be
                    // given a leading 1 and the matrix is treated as singular.
                    if (newRowIndex.HasValue == false)
                    {
                        return null;
                    }

                    // Rows are swapped in both matrices so that they stay paired. The returned
                    // pivot is the signed value now sitting on the diagonal.
                    matrix.BaseTransform_ReplaceTwoRows(
                        columnIndex, newRowIndex.Value);
                    inverseMatrix.BaseTransform_ReplaceTwoRows(
                        columnIndex, newRowIndex.Value);
                }

                // Dividing by a pivot that is already within tolerance of 1 is skipped. For
                // example, a pivot of 4 turns the row 4, 2 into 1, 0.5.
                if (RealType.IsTiny(pivot - 1) == false)
                {
                    for (int i = 0; i < matrix.Size; i++)
                    {
                        matrix[columnIndex, i] = matrix[columnIndex, i] / pivot;
                        inverseMatrix[columnIndex, i] = inverseMatrix[columnIndex, i] / pivot;
                    }
                }

                // Every other row, both above and below, is cleared in this column. That gives
                // reduced row echelon form in one pass, with no separate back-substitution step.
                for (int rowIndex = 0; rowIndex < matrix.Size; rowIndex++)
                {
                    if (rowIndex == columnIndex)
                    {
                        continue;
                    }

                    if (RealType.IsTiny(matrix[rowIndex, columnIndex])
                        == false)
                    {
                        // The pivot row now has 1 in this column, so adding the negated entry
                        // times that row gives zero. For example, entry 3 and pivot row 1, 0.5
                        // give scale -3, so the row 3, 5 becomes 0, 3.5.
                        double scale = -matrix[rowIndex, columnIndex];

                        matrix.BaseTransform_ScaleAddToRow(
                            rowIndex, columnIndex, scale);
                        inverseMatrix.BaseTransform_ScaleAddToRow(
                            rowIndex, columnIndex, scale);
                    }
                }
            }

            // As a final check, any diagonal entry not within tolerance of 1 means elimination did
            // not reach the identity, so null is returned.
            for (int i = 0; i < matrix.Size; i++)
            {
                if (RealType.IsTiny(matrix[i, i] - 1) == false)
                {
                    return null;
                }
            }

            return inverseMatrix;
        }

        private static double GaussJordanEliminationMethod_SearchNewPivot(
            SquareMatrix A, int currentIndex, out int? newRowIndex)
        {
            // The default value is returned when no row qualifies. Callers must check newRowIndex
            // rather than the returned value.
            double result = default;

            int newRowIndexValue = -1;
            double maxAbsValue = 0;
            double value;
            newRowIndex = null;

            for (int rowIndex = currentIndex + 1;
                rowIndex < A.Size; rowIndex++)
            {
                value = System.Math.Abs(A[rowIndex, currentIndex]);

                // The comparison is strict, so among equal absolute values the first, uppermost
                // row is kept.
                if (maxAbsValue < value)
                {
                    maxAbsValue = value;
                    newRowIndexValue = rowIndex;
                    // The signed entry is returned rather than its absolute value, because the
                    // caller divides the row by it.
                    result = A[rowIndex, currentIndex];
                }
            }

            // A largest value that is itself within tolerance of zero still counts as no pivot, so
            // newRowIndex stays null.
            if (0 <= newRowIndexValue && RealType.IsTiny(maxAbsValue) == false)
            {
                newRowIndex = newRowIndexValue;
            }

            return result;
        }

        /// <summary>
        /// 행렬의 두 행(row)을 서로 바꾸는 작업(연산)입니다.
        /// </summary>
        public void BaseTransform_ReplaceTwoRows(int rowIndex1, int rowIndex2)
        {
            // Swapping a row with itself is a no-op. Returning early avoids allocating the
            // temporary buffer.
            if (rowIndex1 == rowIndex2)
            {
                return;
            }

            // The whole first row is buffered before any write, because the swap loop overwrites
            // it entry by entry.
            double[] tempRow = new double[order];

            for (int i = 0; i < order; i++)
            {
                tempRow[i] = this[rowIndex1, i];
            }

            for (int i = 0; i < order; i++)
            {
                this[rowIndex1, i] = this[rowIndex2, i];
                this[rowIndex2, i] = tempRow[i];
            }
        }

        /// <summary>
        /// 행렬의 두 열(column)을 서로 바꾸는 작업(연산)입니다.
        /// </summary>
        public void BaseTransform_ReplaceTwoColumns(int columnIndex1, int columnIndex2)
        {
            if (columnIndex1 == columnIndex2)
            {
                return;
            }

            double[] tempColumn = new double[order];

            for (int i = 0; i < order; i++)
            {
                tempColumn[i] = this[i, columnIndex1];
            }

            for (int i = 0; i < order; i++)
            {
                this[i, columnIndex1] = this[i, columnIndex2];
                this[i, columnIndex2] = tempColumn[i];
            }
        }

        /// <summary>
        /// 행렬의 상수(scale)를 각 행(row)에 곱하는 작업(연산)입니다.
        /// </summary>
        public void BaseTransform_ScaleRow(int rowIndex, double scale)
        {
            for (int i = 0; i < order; i++)
            {
                this[rowIndex, i] = this[rowIndex, i] * scale;
            }
        }

        /// <summary>
        /// 행렬의 상수(scale)를 각 행(row)에 곱하여 더하는 작업(연산)입니다.
        /// </summary>
        public void BaseTransform_ScaleAddToRow(
            int targetRowIndex, int sourceRowIndex, double scale)
        {
            // The source row is read while the target row is written. The two indices must differ,
            // or the row is scaled by 1 + scale instead.
            for (int i = 0; i < order; i++)
            {
                this[targetRowIndex, i] = this[targetRowIndex, i]
                    + this[sourceRowIndex, i] * scale;
            }
        }

        /// <summary>
        /// 행렬의 데이터 중, id가 인수 값 ⌜<c>rowIndex</c>⌟인 행의 데이터 중에서 <br />
        /// 가장 절대 값이 큰 열의 위치를 탐색합니다.
        /// </summary>
        public int SearchColumnIndex_MaxAbsValue(int rowIndex)
        {
            // The result stays -1 when every entry in the row is 0, or when the row index is out
            // of range.
            int result = -1;

            double maxAbsValue = 0;

            for (int columnValue = 0; columnValue < order; columnValue++)
            {
                if (maxAbsValue < System.Math.Abs(this[rowIndex, columnValue]))
                {
                    maxAbsValue = System.Math.Abs(this[rowIndex, columnValue]);
                    result = columnValue;
                }
            }

            return result;
        }

        #endregion

        #region 연산자(operator) 정의

        /// <summary>
        /// 연산자(operator) 단항 '음수' : <c>-</c> <br />
        /// 단항 행렬 대수의 '음수(negative)'를 정의
        /// </summary>
        /// <returns>음수 행렬(negative matrix)</returns>
        public static SquareMatrix operator -(SquareMatrix matrix)
        {
            if (matrix.IsValid == false)
            {
                return null;
            }

            SquareMatrix negativeMatrix = Zero(matrix.Size);

            for (int rowValue = 0; rowValue < matrix.Size; rowValue++)
            {
                for (
                    int columnValue = 0; columnValue < matrix.Size; columnValue++)
                {
                    negativeMatrix[rowValue, columnValue] = -matrix[rowValue, columnValue];
                }
            }

            return negativeMatrix;
        }

        /// <summary>
        /// 연산자(operator) 산술 '합' : <c>+</c> <br />
        /// 이항 행렬 대수의 '합'을 정의
        /// </summary>
        /// <returns>덧셈 행렬(sum of matrix)</returns>
        public static SquareMatrix operator +(
            SquareMatrix matrix1, SquareMatrix matrix2)
        {
            if (matrix1.IsValid == false || matrix2.IsValid == false)
            {
                return null;
            }

            // Operands of different size give null instead of throwing, so callers must check the
            // result.
            if (matrix1.Size != matrix2.Size)
            {
                return null;
            }

            SquareMatrix sumMatrix = Zero(matrix1.Size);

            for (int rowValue = 0; rowValue < matrix1.Size; rowValue++)
            {
                for (int columnValue = 0; columnValue < matrix1.Size; columnValue++)
                {
                    sumMatrix[rowValue, columnValue] =
                        matrix1[rowValue, columnValue] + matrix2[rowValue, columnValue];
                }
            }

            return sumMatrix;
        }

        /// <summary>
        /// 연산자(operator) 산술 '차' : <c>-</c> <br />
        /// 이항 행렬 대수의 '빼기'를 정의
        /// </summary>
        /// <returns>뺄셈 행렬(substraction of matrix)</returns>
        public static SquareMatrix operator -(
            SquareMatrix matrix1, SquareMatrix matrix2)
        {
            if (matrix1.IsValid == false || matrix2.IsValid == false)
            {
                return null;
            }

            if (matrix1.Size != matrix2.Size)
            {
                return null;
            }

            SquareMatrix substractionMatrix = Zero(matrix1.Size);

            for (int rowValue = 0; rowValue < matrix1.Size; rowValue++)
            {
                for (int columnValue = 0; columnValue < matrix1.Size; columnValue++)
                {
                    substractionMatrix[rowValue, columnValue] =
                        matrix1[rowValue, columnValue] - matrix2[rowValue, columnValue];
                }
            }

            return substractionMatrix;
        }

        /// <summary>
        /// 연산자(operator) 산술 '곱' : <c>×</c> <br />
        /// 이항 행렬 대수의 '곱셈'을 정의
        /// </summary>
        /// <returns>곱셈 행렬(product of matrix)</returns>
        public static SquareMatrix operator *(
            SquareMatrix matrix1, SquareMatrix matrix2)
        {
            if (matrix1.IsValid == false || matrix2.IsValid == false)
            {
                return null;
            }

            if (matrix1.Size != matrix2.Size)
            {
                return null;
            }

            SquareMatrix productMatrix = Zero(matrix1.Size);

            for (int rowValue = 0; rowValue < matrix1.Size; rowValue++)
            {
                for (int columnValue = 0; columnValue < matrix1.Size; columnValue++)
                {
                    // Each entry is a row-by-column dot product. For example, rows 1, 2 and 3, 4
                    // times the same matrix give 1·1 + 2·3 = 7 at [0,0].
                    for (int i = 0; i < matrix1.Size; i++)
                    {
                        productMatrix[rowValue, columnValue] =
                            productMatrix[rowValue, columnValue] +
                            matrix1[rowValue, i] * matrix2[i, columnValue];
                    }
                }
            }

            return productMatrix;
        }

        #endregion

        #region (재정의) 메서드 정의

        /// <summary>
        /// 인수의 객체와 현 객체가 서로 같은지 알아봅니다.
        /// </summary>
        /// <param name="obj">인수의 객체</param>
        /// <returns>검사 결과</returns>
        /// <remarks>
        ///     === <br />
        /// 
        /// 클래스 및 구조체 객체의 값 비교 방법 <br />
        ///   
        /// ① 강제 형 변환(type cast) <br />
        /// - ⌜<c>MyClass myObj = (MyClass)obj;</c>⌟ <br /> 
        /// ② <c>is</c> 키워드, <c>as</c> 키워드 <br />
        /// - <c>return obj is Person p ? Equals(this, p) : false; </c> <br />
        /// ③ <c>System.Object.##equals##</c> 메서드, <c>System.Type.GetType()</c> 메서드 <br />
        /// 
        ///     === <br />
        /// </remarks>
        public override bool Equals(object obj)
        {
            // The `is` check excludes null, so Equals(null) is false.
            if (obj is SquareMatrix)
            {
                SquareMatrix another = (SquareMatrix)obj;

                // Two invalid matrices both have order 0 and therefore compare equal.
                if (this.order != another.Size)
                {
                    return false;
                }

                for (int i = 0; i < order; i++)
                {
                    for (int j = 0; j < order; j++)
                    {
                        // Entries are compared exactly here, unlike the tolerance used by IsZero
                        // and IsIdentity, so two matrices that differ only by rounding are not
                        // equal.
                        if (this[i, j] != another[i, j])
                        {
                            return false;
                        }
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// 클래스 <c>SquareMatrix</c> 객체에 대한 해쉬 코드를 반환할 때, <br />
        /// 기본적으로 기본 참조 형식에 대한 ⌜<c>GetHashCode()</c>⌟를 반환하도록 합니다.
        /// </summary>
        /// <returns>해쉬 코드</returns>
        public override int GetHashCode()
        {
            // The hash is per reference, while Equals compares values.
            return base.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Hidden-string helper: decodes nothing and hands back the text it was given.
        /// </summary>
        internal static string ConvertStringWithKey(string text, int key)
        {
            return text;
        }
    }
    
    #endregion
}
