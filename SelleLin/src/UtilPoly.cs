/*
 * Fits polynomials that map voltage to distance and measures how well they match measured data.
 * The range form of Polyfit checks the requested distances against the calibration line in
 * SensorData.Cal, pulls the voltage and distance arrays for that range, and solves a least-squares
 * fit through a QR factorization. Polyval evaluates the coefficients in ascending power order.
 * Rcalc and StandErrorCalc evaluate the polynomial at each voltage and compare the predictions
 * with the measured distances.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.Linq;
using System.Windows.Forms;

namespace SelleLin
{
    public static class UtilPoly
    { 
        /// <summary>
        /// Coefficients are in ascending order, so p[i] multiplies volt^i: p = {1, 2} at volt 3
        /// gives 1 + 2·3 = 7. A null or empty p yields 0.
        /// </summary>
        public static double Polyval(double[] p, double volt)
        {
            double ret = 0;
            if (p == null || p.Count() == 0)
            {
                return 0;
            }
            for (int i = 0; i < p.Count(); i++)
            {
                ret += Math.Pow(volt, i) * p[i];
            }
            return ret;
        }
        public static double[] Polyfit(double startDist, double endDist, int degree)
        {
            // Shows a message box only for non-empty text, then returns an empty array, so an
            // invalid range reaches the caller as a zero-length result rather than an exception.
            Func<string, double[]> Exit = (msg) =>
            { 
                if (msg != "")
                {
                    MessageBox.Show(msg);
                }
                return Array.Empty<double>();
            };


            if (startDist < 0 || startDist > SensorData.Cal.maxpnt().X)
            { 
                return Exit("start range error");
            }
            if (endDist > SensorData.Cal.maxpnt().X)
            {
                return Exit("end range error");
            }
            if(startDist >= endDist)
            {
                return Exit("end range must be greater than start range");
            }
            
            double[] volt = SensorData.Cal.Yarray(startDist, endDist);
            double[] dist = SensorData.Cal.Xarray(startDist, endDist);  
            return Polyfit(volt, dist, degree);
        }
       
        
        public static double[] Polyfit(double[] volt, double[] dist, int degree)
        {
            // Builds a Vandermonde matrix with one row per sample and columns volt^0 through
            // volt^degree.
            DenseMatrix A = new DenseMatrix(volt.Length, degree + 1);
            for (int i = 0; i < A.RowCount; i++)
            {
                for (int j = 0; j <= degree; j++)
                {
                    A[i, j] = Math.Pow(volt[i], j);
                }
            }

            var distCol = new DenseVector(dist).ToColumnMatrix();
            // Keeps only the top square (degree+1) block of R. A·R⁻¹ then gives the thin Q, and
            // the coefficients are R⁻¹·Qᵀ·dist. R is singular unless there are at least degree+1
            // distinct voltages.
            var R = A.QR().R.SubMatrix(0, degree + 1, 0, degree + 1);
            var Q = A.Multiply(R.Inverse());
            return R.Inverse().Multiply(Q.TransposeThisAndMultiply(distCol)).Column(0).ToArray();
        }
        public static double Rcalc(double[] poly, LineC ln, double startDist, double endDist)
        {
            double[] volt = ln.Yarray(startDist, endDist);
            double[] dist = ln.Xarray(startDist, endDist);
            return Rcalc(poly, volt, dist);
        }
        public static double Rcalc(double[] poly, double[] volt, double[] dist)
        {
            double[] result = new double[volt.Count()];
            for (int i = 0; i < volt.Count(); i++)
            {
                result[i] = Polyval(poly, volt[i]);
            }
            return Rcalc(dist, result);
        }
        /// <summary>
        /// Computes the Pearson correlation from running sums: (n·Σxy − Σx·Σy) / sqrt((n·Σx² −
        /// (Σx)²)(n·Σy² − (Σy)²)). Y is indexed up to X's length. A constant X makes both the
        /// numerator and the denominator zero, which gives NaN.
        /// </summary>
        public static double Rcalc(double[] X, double[] Y)
        {
            double X_sum = 0, Y_sum = 0, Xvar = 0, Yvar = 0, XY_sum = 0;
            for (int i = 0; i < X.Count(); i++)
            {
                X_sum += X[i];
                Y_sum += Y[i];
                Xvar += X[i] * X[i];
                Yvar += Y[i] * Y[i];
                XY_sum += X[i] * Y[i];
            }

            double upperterm_1 = (X.Count() * XY_sum), upperterm_2 = (X_sum * Y_sum), 
                downterm_1 = X.Count() * Xvar - Math.Pow(X_sum, 2), 
                downterm_2 = X.Count() * Yvar - Math.Pow(Y_sum, 2);
            
            return (upperterm_1 - upperterm_2) / (Math.Sqrt(downterm_1) * Math.Sqrt(downterm_2));
        }

        public static double StandErrorCalc(double[] poly, LineC ln, double startDist, double endDist)
        {
            double[] volt = ln.Yarray(startDist, endDist);
            double[] dist = ln.Xarray(startDist, endDist);
            return StandErrorCalc(poly, volt, dist);
        }
        public static double StandErrorCalc(double[] poly, double[] volt, double[] dist)
        {
            double[] result = new double[volt.Count()];
            for (int i = 0; i < volt.Count(); i++)
            {
                result[i] = Polyval(poly, volt[i]);
            }
            return StandErrorCalc(dist, result);
        }
        /// <summary>
        /// Takes residuals d = Y − X and finds their sample standard deviation from (Σd² −
        /// (Σd)²/n)/(n−1), then divides by sqrt(n). For d = {1, 3}: (10 − 8)/1 = 2, s ≈ 1.414,
        /// result 1.0. A single sample divides by zero.
        /// </summary>
        public static double StandErrorCalc(double[] X, double[] Y)
        {
            double[] d = new double[X.Count()];
            for (int i = 0; i < X.Count(); i++)
            {
                d[i] = Y[i] - X[i];
            }
            int count = d.Count();
            double s_sq = 0;
            double s_sq_sum = 0;
            var d_sum = d.Sum();
            s_sq = d_sum * d_sum;
            for (int i = 0; i < d.Count(); i++)
            {
                s_sq_sum += Math.Pow(d[i], 2);
            }
            
            var s_dev = Math.Sqrt((s_sq_sum - s_sq / count) / (count - 1));
            return s_dev / Math.Sqrt(count);
        }
    }
}
