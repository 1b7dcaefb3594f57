/*
 * Holds a 4×4 homogeneous transform in a row-major double array, starting as the identity and
 * filled in by static factories for a translation or a rotation about one axis. Multiple composes
 * two matrices so that the first argument's transform is applied first. Transform maps a 3D point
 * as a column vector with w = 1. ModelView keeps its rotation and its translation as instances of
 * this type.
 */
namespace MiraTo.D3Viewer.Core {
    using System;
    using System.Runtime.CompilerServices;
    using MiraTo.D2Model.Roi;

    public class AffineMatrix {
        private double[,] m_matrix;

        public AffineMatrix() {
            this.m_matrix = new double[4, 4];
            for (int i = 0; i < 4; i++) {
                for (int j = 0; j < 4; j++) {
                    this.m_matrix[i, j] = (i == j) ? 1.0 : 0.0;
                }
            }
        }

        /// <summary>
        /// Exposed to other .NET languages under the name Value. i is the row and j the column,
        /// each 0 to 3; indices out of range throw from the array.
        /// </summary>
        [IndexerName("Value")]
        public double this[int i, int j] {
            get {
                return this.m_matrix[i, j];
            }
            set {
                this.m_matrix[i, j] = value;
            }
        }

        /// <summary>
        /// Computes matrix2 × matrix1 (a row of matrix2 times a column of matrix1), so Transform
        /// with the result applies matrix1 first and then matrix2. For example, Multiple(T, R)
        /// translates and then rotates.
        /// </summary>
        public static AffineMatrix Multiple(AffineMatrix matrix1, AffineMatrix matrix2) {
            AffineMatrix result = new AffineMatrix();
            double[,] values = result.m_matrix;
            for (int row = 0; row < 4; row++) {
                for (int col = 0; col < 4; col++) {
                    values[row, col] = 0.0;
                    for (int k = 0; k < 4; k++) {
                        values[row, col] += matrix2.m_matrix[row, k] * matrix1.m_matrix[k, col];
                    }
                }
            }
            return result;
        }

        public static AffineMatrix GetTranslateMatrix(double x, double y, double z) {
            AffineMatrix result = new AffineMatrix();
            double[,] values = result.m_matrix;
            values[0, 3] = x;
            values[1, 3] = y;
            values[2, 3] = z;
            return result;
        }

        /// <summary>
        /// The angle is in radians, as Math.Cos expects, and a positive angle turns
        /// counterclockwise seen from the positive axis: Z by π/2 sends (1,0,0) to (0,1,0). An Axis
        /// value other than X, Y or Z leaves the identity.
        /// </summary>
        public static AffineMatrix GetRotateMatrix(Axis axis, double angle) {
            AffineMatrix result = new AffineMatrix();
            double[,] values = result.m_matrix;
            switch (axis) {
                case Axis.X:
                    values[1, 1] = Math.Cos(angle);
                    values[2, 1] = Math.Sin(angle);
                    values[1, 2] = -Math.Sin(angle);
                    values[2, 2] = Math.Cos(angle);
                    break;
                case Axis.Y:
                    values[0, 0] = Math.Cos(angle);
                    values[2, 0] = -Math.Sin(angle);
                    values[0, 2] = Math.Sin(angle);
                    values[2, 2] = Math.Cos(angle);
                    break;
                case Axis.Z:
                    values[0, 0] = Math.Cos(angle);
                    values[1, 0] = Math.Sin(angle);
                    values[0, 1] = -Math.Sin(angle);
                    values[1, 1] = Math.Cos(angle);
                    break;
            }
            return result;
        }

        /// <summary>
        /// The bottom row is never read and there is no division by w, so only affine matrices like
        /// those built here map correctly.
        /// </summary>
        public Point3D Transform(Point3D point) {
            double[,] m = this.m_matrix;
            return new Point3D(
                point.X * m[0, 0] + point.Y * m[0, 1] + point.Z * m[0, 2] + m[0, 3],
                point.X * m[1, 0] + point.Y * m[1, 1] + point.Z * m[1, 2] + m[1, 3],
                point.X * m[2, 0] + point.Y * m[2, 1] + point.Z * m[2, 2] + m[2, 3]);
        }
    }
}
