/*
 * Holds the model's view transform as separate rotation and translation matrices and raises Change
 * after each edit. Relative operations compose a new step onto the current matrix; absolute ones
 * rebuild from the initial state first. Matrix combines the two so a point is rotated first and
 * then translated, with the translation starting at DefaultZ along z.
 */
namespace MiraTo.D3Viewer.Core
{
    using System;
    using System.Drawing.Drawing2D;

    public class ModelView
    {
        private AffineMatrix m_matRotate;
        private AffineMatrix m_matTranslate;

        public ModelView()
        {
            this.m_matTranslate = new AffineMatrix();
            this.m_matTranslate[2, 3] = D3ViewerConstants.DefaultZ;
            // No handler can be attached yet, so the Change that Reset raises reaches no one here.
            this.Reset();
        }

        public AffineMatrix Matrix
        {
            get { return AffineMatrix.Multiple(this.m_matRotate, this.m_matTranslate); }
        }

        public AffineMatrix TranslateMatrix
        {
            get { return this.m_matTranslate; }
        }

        public AffineMatrix RotateMatrix
        {
            get { return this.m_matRotate; }
        }

        [Obsolete]
        public double Scale
        {
            get { throw new NotSupportedException(); }
        }

        [Obsolete]
        public void Translate(double z)
        {
            throw new NotSupportedException();
        }

        public void Translate(double x, double y, double z)
        {
            // Translations accumulate: from the initial (0, 0, DefaultZ), Translate(1, 2, 3) gives
            // (1, 2, DefaultZ + 3).
            this.m_matTranslate = AffineMatrix.Multiple(this.m_matTranslate, AffineMatrix.GetTranslateMatrix(x, y, z));
            this.raise_Change(this, EventArgs.Empty);
        }

        public void TranslateAbsolute(double x, double y, double z)
        {
            this.m_matTranslate = new AffineMatrix();
            this.m_matTranslate[2, 3] = D3ViewerConstants.DefaultZ;
            // Passing z - DefaultZ makes the final z offset equal to z itself. Change is raised
            // twice, once inside Translate and once below.
            this.Translate(x, y, z - D3ViewerConstants.DefaultZ);
            this.raise_Change(this, EventArgs.Empty);
        }

        public void Rotate(double angleX, double angleY, double angleZ)
        {
            // Each step left-multiplies, so the new matrix is Rx·Ry·Rz·old: the earlier rotation
            // applies first, then Z, then Y, then X.
            this.m_matRotate = AffineMatrix.Multiple(this.m_matRotate, AffineMatrix.GetRotateMatrix(Axis.Z, angleZ));
            this.m_matRotate = AffineMatrix.Multiple(this.m_matRotate, AffineMatrix.GetRotateMatrix(Axis.Y, angleY));
            this.m_matRotate = AffineMatrix.Multiple(this.m_matRotate, AffineMatrix.GetRotateMatrix(Axis.X, angleX));
            this.raise_Change(this, EventArgs.Empty);
        }

        public void Rotate(double angleX, double angleY)
        {
            this.Rotate(angleX, angleY, 0.0);
        }

        public void RotateAbsolute(double angleX, double angleY, double angleZ)
        {
            // Starting from identity gives exactly Rx·Ry·Rz, the form GetAngle reads back. As with
            // TranslateAbsolute, Change is raised twice.
            this.m_matRotate = new AffineMatrix();
            this.Rotate(angleX, angleY, angleZ);
            this.raise_Change(this, EventArgs.Empty);
        }

        public void Reset()
        {
            this.m_matTranslate = new AffineMatrix();
            this.m_matTranslate[2, 3] = D3ViewerConstants.DefaultZ;
            this.m_matRotate = new AffineMatrix();
            this.raise_Change(this, EventArgs.Empty);
        }

        private void ResetTranslateMatrix()
        {
            this.m_matTranslate = new AffineMatrix();
            this.m_matTranslate[2, 3] = D3ViewerConstants.DefaultZ;
        }

        private void ResetRotateMatrix()
        {
            this.m_matRotate = new AffineMatrix();
        }

        /// <summary>
        /// Reads back the angles of an Rx·Ry·Rz matrix. Row 0 is (cosY·cosZ, -cosY·sinZ, sinY) and
        /// column 2 holds -sinX·cosY and cosX·cosY, so with cosY &gt; 0 it returns the angles given
        /// to RotateAbsolute, e.g. (0.3, 0.2, 0.1). cosY comes from a square root and is never
        /// negative, so |y| ≤ π/2. When cosY is 0, x is fixed at 0 and z is taken from row 1. A
        /// null pointer skips that output.
        /// </summary>
        private unsafe void GetAngle(double* x, double* y, double* z)
        {
            double sinY = this.m_matRotate[0, 2];
            double negSinY = -sinY;
            double cosY = Math.Sqrt(1.0 - Math.Pow(sinY, 2.0));
            double sinX, cosX, sinZ, cosZ;
            if (cosY != 0.0)
            {
                sinZ = this.m_matRotate[0, 1] / cosY;
                cosZ = this.m_matRotate[0, 0] / cosY;
                sinX = this.m_matRotate[1, 2] / cosY;
                cosX = this.m_matRotate[2, 2] / cosY;
            }
            else
            {
                sinX = 0.0;
                cosX = 1.0;
                sinZ = -this.m_matRotate[1, 0];
                cosZ = this.m_matRotate[1, 1];
            }
            if (x != null)
            {
                *x = -GetTheta(sinX, cosX);
            }
            if (y != null)
            {
                *y = -GetTheta(negSinY, cosY);
            }
            if (z != null)
            {
                *z = -GetTheta(sinZ, cosZ);
            }
        }

        /// <summary>
        /// Returns the angle in (-π, π] whose sine and cosine have the given signs, after clamping
        /// both into [-1, 1]. For example, s = -0.5 and c = 0.866 reach the last case: Acos(-0.866)
        /// - π = 5π/6 - π = -π/6.
        /// </summary>
        private static double GetTheta(double s, double c)
        {
            s = Math.Min(s, 1.0);
            s = Math.Max(s, -1.0);
            c = Math.Min(c, 1.0);
            c = Math.Max(c, -1.0);
            if (s >= 0.0)
            {
                if (c >= 0.0)
                {
                    return Math.Asin(s);
                }
                if (c < 0.0)
                {
                    return Math.Acos(c);
                }
            }
            if (s < 0.0 && c < 0.0)
            {
                return Math.Asin(-s) - Math.PI;
            }
            return Math.Acos(-c) - Math.PI;
        }

        public event EventHandler Change;

        protected void raise_Change(object sender, EventArgs e)
        {
            EventHandler handler = this.Change;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
