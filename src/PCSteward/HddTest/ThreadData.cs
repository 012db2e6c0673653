/*
 * Bundles what one benchmark thread needs: its index, the shared background worker and a temp file
 * path of its own.
 */
using System.IO;

namespace PCSteward.HddTest
{
    class ThreadData
    {
        public System.ComponentModel.BackgroundWorker worker;
        public int t_num; // поток номер
        public string FilePath; // Имя файла во временной папке

        public ThreadData(string path, int index, System.ComponentModel.BackgroundWorker worker)
        {
            this.worker = worker;
            t_num = index;
            // A null or empty path leaves FilePath null; index 3 with D:\t\f.bin gives
            // D:\t\tempfile_3.bin.
            if (!string.IsNullOrEmpty(path))
            {
                var dirName = Path.GetDirectoryName(path);
                FilePath = Path.Combine(dirName, "tempfile_" + index + ".bin");
            }
        }
    }
}
