// Stands in for the CPU test's tester program, a LINPACK benchmark. It reads the same input file
// and prints its results in the same form: for each run it solves a random dense linear system
// by LU factorisation with partial pivoting, and reports the time, the GFlops and the residual.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace CpuTester
{
    static class Program
    {
        /// <summary>
        /// The input file: two comment lines, the number of tests, then a line each of problem
        /// sizes, leading dimensions, numbers of runs and alignments, one value per test.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: cputester INPUTFILE");
                return 1;
            }
            string[] lines = File.ReadAllLines(args[0]);
            int tests = int.Parse(lines[2].Trim(), CultureInfo.InvariantCulture);
            int[][] values = lines.Skip(3).Take(4)
                .Select(x => x.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(v => int.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                .ToArray();
            string threadsText = Environment.GetEnvironmentVariable("MKL_NUM_THREADS");
            int threads;
            if (!int.TryParse(threadsText, out threads) || threads < 1)
                threads = Environment.ProcessorCount;

            var results = new List<double[]>();
            Console.WriteLine("Size   LDA    Align. Time(s)    GFlops   Residual     Residual(norm)");
            for (int t = 0; t < tests; t++)
            {
                int n = values[0][t], lda = values[1][t], runs = values[2][t], align = values[3][t];
                for (int r = 0; r < runs; r++)
                {
                    double[] result = Run(n, Math.Max(lda, n), threads, r);
                    results.Add(new double[] { n, lda, align, result[1] });
                    Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-6} {1,-6} {2,-6} {3,-10:F6} {4,-8:F4} {5,-12:E6} {6:E6}",
                        n, lda, align, result[0], result[1], result[2], result[3]));
                }
            }
            Console.WriteLine();
            Console.WriteLine("Performance Summary (GFlops)");
            Console.WriteLine("Size   LDA    Align.  Average  Maximal");
            foreach (var test in results.GroupBy(x => x[0] + " " + x[1] + " " + x[2]))
            {
                var first = test.First();
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-6} {1,-6} {2,-7} {3,-8:F4} {4:F4}",
                    first[0], first[1], first[2], test.Average(x => x[3]), test.Max(x => x[3])));
            }
            return 0;
        }

        /// <summary>
        /// Solves A x = b for a random A of order n, stored by columns, one array of lda values each,
        /// so that no single array passes the 2 GB that .NET Framework allows for one object.
        /// Gives the seconds of the solve, its GFlops, the residual |A x - b| and the residual
        /// scaled by n, the norms of A and x, and the machine epsilon.
        /// </summary>
        static double[] Run(int n, int lda, int threads, int seed)
        {
            double[][] a = new double[n][];
            for (int j = 0; j < n; j++)
                a[j] = new double[lda];
            double[] x = new double[n];
            Fill(a, x, n, seed);
            int[] pivots = new int[n];

            var watch = Stopwatch.StartNew();
            Factor(a, n, pivots, threads);
            Solve(a, x, n, pivots);
            watch.Stop();
            double seconds = Math.Max(watch.Elapsed.TotalSeconds, 1e-9);
            double flops = 2.0 / 3.0 * n * (double)n * n + 2.0 * n * (double)n;

            // The matrix is made again from the same seed, so the check needs no copy of it.
            double[] b = new double[n];
            Fill(a, b, n, seed);
            double residual = 0, normA = 0, normX = 0;
            for (int i = 0; i < n; i++)
            {
                double sum = -b[i], row = 0;
                for (int j = 0; j < n; j++)
                {
                    sum += a[j][i] * x[j];
                    row += Math.Abs(a[j][i]);
                }
                residual = Math.Max(residual, Math.Abs(sum));
                normA = Math.Max(normA, row);
                normX = Math.Max(normX, Math.Abs(x[i]));
            }
            double epsilon = Math.Pow(2, -52);
            return new[] { seconds, flops / seconds / 1e9, residual, residual / (n * normA * normX * epsilon) };
        }

        static void Fill(double[][] a, double[] b, int n, int seed)
        {
            var random = new Random(seed);
            for (int j = 0; j < n; j++)
                for (int i = 0; i < n; i++)
                    a[j][i] = random.NextDouble() - 0.5;
            for (int i = 0; i < n; i++)
                b[i] = random.NextDouble() - 0.5;
        }

        /// <summary>
        /// A = P L U in place: at each step the largest entry of the column is swapped up, the
        /// column below it is scaled, and the columns to the right are updated on the threads.
        /// </summary>
        static void Factor(double[][] a, int n, int[] pivots, int threads)
        {
            var options = new ParallelOptions { MaxDegreeOfParallelism = threads };
            for (int k = 0; k < n; k++)
            {
                double[] colK = a[k];
                int p = k;
                for (int i = k + 1; i < n; i++)
                    if (Math.Abs(colK[i]) > Math.Abs(colK[p]))
                        p = i;
                pivots[k] = p;
                if (p != k)
                {
                    for (int j = 0; j < n; j++)
                    {
                        double[] col = a[j];
                        double swap = col[k];
                        col[k] = col[p];
                        col[p] = swap;
                    }
                }
                double pivot = colK[k];
                if (pivot == 0)
                    continue;
                for (int i = k + 1; i < n; i++)
                    colK[i] /= pivot;
                int step = k;
                Parallel.For(k + 1, n, options, j =>
                {
                    double[] col = a[j];
                    double factor = col[step];
                    if (factor == 0)
                        return;
                    for (int i = step + 1; i < n; i++)
                        col[i] -= colK[i] * factor;
                });
            }
        }

        /// <summary>
        /// Applies the row swaps to b, then solves L y = b and U x = y; x replaces b.
        /// </summary>
        static void Solve(double[][] a, double[] b, int n, int[] pivots)
        {
            for (int k = 0; k < n; k++)
            {
                double swap = b[k];
                b[k] = b[pivots[k]];
                b[pivots[k]] = swap;
            }
            for (int j = 0; j < n; j++)
                for (int i = j + 1; i < n; i++)
                    b[i] -= a[j][i] * b[j];
            for (int j = n - 1; j >= 0; j--)
            {
                b[j] /= a[j][j];
                for (int i = 0; i < j; i++)
                    b[i] -= a[j][i] * b[j];
            }
        }
    }
}
