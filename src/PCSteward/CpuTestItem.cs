/*
 * Holds four text fields of one result row.
 */
using System.Windows.Controls;

namespace PCSteward
{
    class CpuTestItem
    {
        public string Size { get; set; }
        public string Lda { get; set; }
        public string Time { get; set; }
        public string Gflops { get; set; }

        public CpuTestItem()
        { }

        /// <summary>
        /// Skips par[0] and reads par[1] to par[4], so passing fewer than five strings throws
        /// IndexOutOfRangeException.
        /// </summary>
        public CpuTestItem(params string[] par)
        {
            Size = par[1];
            Lda = par[2];
            Time = par[3];
            Gflops = par[4];
        }
    }
}
