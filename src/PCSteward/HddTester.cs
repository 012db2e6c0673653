/*
 * Benchmarks a disk through files opened by CreateFile with buffering off and write-through on.
 * Sequential tests move 64 blocks of the random buffer; 4K tests do random 4096-byte writes or
 * reads over a 1 GiB file for up to 15 seconds; access tests time small random writes to a file or
 * reads from the whole device; threaded 4K tests run 64 threads, each on its own 16 MiB file.
 * Sequential and 4K reads open existing files, so each follows its write test on the same path.
 * Progress goes to public static counters, and both threaded tests fill the shared async_timers
 * slots.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;
using PCSteward.HddTest;
using SystemHWMonitor.DevicesInfo;

namespace PCSteward
{
    class HddTester
    {
        /// <summary>
        /// Block for sequential writes: the file is 64 blocks, so the default 16 MiB gives 1 GiB;
        /// it stays all zeros until generate_random_array() fills it.
        /// </summary>
        private byte[] rnd_array;
        private static uint FILE_FLAG_NO_BUFFERING = 0x20000000;
        private static uint FILE_FLAG_WRITE_THROUGH = 0x80000000;
        /// <summary>
        /// With NO_BUFFERING Windows requires offsets and transfer sizes aligned to the sector
        /// size, which is why positions here are multiples of 4096 and a length given to
        /// HddTester(int) should be one too.
        /// </summary>
        private uint file_flags = FILE_FLAG_NO_BUFFERING | FILE_FLAG_WRITE_THROUGH;

        // Общие переменные для вывода текущего номера записываемого / читаемого блока
        public volatile static int W_f_s = 0; // current block (write file sequentially)
        public volatile static int R_f_s = 0; // read file sequentially
        public volatile static int W_f_4k = 0; // write file 4k
        public volatile static int R_f_4k = 0; // read file 4k
        public volatile static int R_a = 0; // read access time
        /// <summary>
        /// Each write counter, this one included, is set to -1 before its file is opened, so a
        /// poller can tell setup from block 0; read counters start at 0.
        /// </summary>
        public volatile static int W_a = 0; // write access time

        // Общие переменные для асинхронных чтения и записи
        static object _locker = new object(); // для многопоточности
        /// <summary>
        /// One slot per thread number, shared by both threaded tests; the 64 here must cover the 64
        /// threads they start.
        /// </summary>
        HiPerfTimer[] async_timers = new HiPerfTimer[64]; // массив объектов, в каждом из которых замеряется время операции одного потока
        /// <summary>
        /// Static and never reset, so values from a previous run stay until the threads overwrite
        /// them.
        /// </summary>
        public static int[] A_4k_w = new int[64]; // массив, в котором учитывается текущий записываемый блок по всем потокам
        public static int[] A_4k_r = new int[64]; // массив, в котором учитывается текущий читаемый блок по всем потокам
        private volatile IOException async_error; // the first failed write of Write_Async_4K's threads
        
        // Конструкторы
        public HddTester()
        {
            rnd_array = new byte[0x1000000];
        }
        public HddTester(int testFileLenght)
        {
            // The given length becomes the sequential block size, so the file is 64 times it.
            rnd_array = new byte[testFileLenght];
        }
        public void generate_random_array()  // Заполнение массива случайными значениями для дальнейшей записи. Иначе данные будут сжаты
        {
            // Next(255) returns 0 to 254, so byte value 255 never appears.
            Random rnd = new Random();
            for (int i = 0; i < rnd_array.Length; i++)
                rnd_array[i] = (byte)rnd.Next(255);
        }
        public void generate_random_array(byte[] rnd_array)  // Заполнение переданного массива случайными значениями для дальнейшей записи. Иначе данные будут сжаты
        {
            // The parameter hides the field, so this fills only the caller's buffer, such as a 4K
            // test's 4096-byte block.
            Random rnd = new Random();
            for (int i = 0; i < rnd_array.Length; i++)
                rnd_array[i] = (byte)rnd.Next(255);
        }
        public void write_file_seq(string path, System.ComponentModel.BackgroundWorker worker)
        {
            // Afterwards it holds the zero-based index of the block being written, ending at 63.
            W_f_s = -1;
            // Deleted first because CreateNew below fails on an existing file.
            if (File.Exists(path)) File.Delete(path);
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                // A newly made folder is uncompressed through WMI so its files are not stored
                // compressed; the WMI result code is ignored.
                DecompressFolder(dir);
            }

            // Открытие файла w/ FILE_FLAG_NO_BUFFERING
            using (SafeFileHandle handle = WinApiFunctions.CreateFile(path, FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.CreateNew, file_flags, IntPtr.Zero))
            {
                // CreateFile reports failure as an invalid handle rather than throwing, so it
                // becomes an IOException here.
                if (handle.IsInvalid)
                    throw new IOException("Could not open file stream.", new Win32Exception());

                using (FileStream fso = new FileStream(handle, FileAccess.ReadWrite, rnd_array.Length, false))
                {
                    for (int i = 0; i < 64; i++)
                    {
                        // Checked on even blocks only, so up to two more blocks may be written
                        // after cancellation is requested.
                        if ((i % 2 == 0) && (worker.CancellationPending))
                        {
                            fso.Flush();
                            fso.Close();
                            // Удаление файла
                            Thread thread = new Thread(delegate () { DeleteSeqFile(path); });
                            thread.Start();
                            return;
                        }
                        W_f_s = i;
                        fso.Write(rnd_array, 0, rnd_array.Length);
                    }
                    fso.Flush();
                    fso.Close();
                }
            }
        }
        /// <summary>
        /// Deletes the file, then its whole containing folder recursively; every error is
        /// swallowed. With waitForAccess it first polls every 200 ms, with no limit, until the file
        /// can be opened exclusively.
        /// </summary>
        public static void DeleteSeqFile(string path, bool waitForAccess = false)
        {
            if (string.IsNullOrEmpty(path)) return;

            try
            {
                try
                {
                    if (waitForAccess)
                    {
                        var f = new FileInfo(path);
                        while (IsFileLocked(f)) Thread.Sleep(200);
                    }

                    if (!string.IsNullOrEmpty(path) && File.Exists(path)) 
                        File.Delete(path);
                }
                catch (Exception) { }

                // The folder is removed even if deleting the file failed, since that step's errors
                // are caught on their own.
                var dir = Path.GetDirectoryName(path);
                if (Directory.Exists(dir))
                {
                    try
                    {
                        Directory.Delete(dir, true);
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
        }
        public void read_file_seq(string path, System.ComponentModel.BackgroundWorker worker)
        {
            // Needs the file from write_file_seq at this path, since FileMode.Open fails on a
            // missing file, which shows up as the IOException below. R_f_s then tracks the
            // zero-based block index read.
            R_f_s = 0;
            byte[] fileBytes_seq = new byte[rnd_array.Length];

            // Открытие файла w/ FILE_FLAG_NO_BUFFERING
            using (SafeFileHandle handle = WinApiFunctions.CreateFile(path, FileAccess.Read, FileShare.None, IntPtr.Zero, FileMode.Open, file_flags, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                    throw new IOException("Could not open file stream.", new Win32Exception());


                using (FileStream fso = new FileStream(handle, FileAccess.Read, rnd_array.Length, false))
                {
                    for (int i = 0; i < 64; i++)
                    {
                        if ((i % 2 == 0) && (worker.CancellationPending))
                        {
                            fso.Flush();
                            fso.Close();
                            // Удаление файла
                            Thread thread = new Thread(delegate () { DeleteSeqFile(path); });
                            thread.Start();
                            return;
                        }
                        R_f_s = i;
                        // The returned count is not checked; at end of file Read just returns
                        // fewer bytes.
                        fso.Read(fileBytes_seq, 0, rnd_array.Length);
                    }
                    fso.Close();
                    handle.Close();
                }
            }
            // Удаление файла
            Thread thread2 = new Thread(delegate () { DeleteSeqFile(path); });
            // The file and its folder are removed in the background after a full read, just as
            // after cancellation.
            thread2.Start();
        }
        public double read_file_4k(string path, System.ComponentModel.BackgroundWorker worker)
        {
            Random rnd = new Random();
            // Only the first 4096 bytes of this 1 MiB buffer are used by each read.
            byte[] fileBytes_rnd = new byte[0x100000];
            HiPerfTimer time = new HiPerfTimer();
            R_f_4k = 0;
            double velocity = 0;
            // Открытие файла w/ FILE_FLAG_NO_BUFFERING
            using (SafeFileHandle handle = WinApiFunctions.CreateFile(path, FileAccess.Read, FileShare.None, IntPtr.Zero, FileMode.Open, file_flags, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                    throw new IOException("Could not open file stream.", new Win32Exception());

                Stopwatch stopWatch = new Stopwatch();
                stopWatch.Start();
                time.Start();

                using (FileStream fso = new FileStream(handle, FileAccess.Read, 0x1000, false))
                {
                    // 262144 blocks of 4096 bytes span 1 GiB, the size write_file_4k gives its
                    // file; the loop also ends after 15 seconds.
                    for (int i = 0; i < 262144; i++)
                    {
                        // Keeps i, the number of reads done, since this iteration's read has not
                        // started.
                        if (stopWatch.ElapsedMilliseconds >= 15000)
                        {
                            R_f_4k = i;
                            break;
                        }
                        // Checked every 2048 reads (8 MiB); after cancelling, the timer still
                        // stops and a speed is still computed from the reads done.
                        if ((i % 2048 == 0) && (worker.CancellationPending))
                        {
                            fso.Flush();
                            fso.Close();
                            break;
                        }
                        R_f_4k = (i + 1);

                        // Next(262144) gives 0..262143, so the highest offset is the last
                        // 4096-byte block of 1 GiB.
                        long position = rnd.Next(262144);
                        fso.Position = (position * 4096);
                        fso.Read(fileBytes_rnd, 0, 4096);
                    }
                    time.Stop();
                    // Integer division turns reads into whole MiB first: 5000 reads / 256 = 19
                    // MiB, which over 2 s gives 9.5 MiB/s.
                    if (R_f_4k > 0) velocity = (R_f_4k / 256) / time.Duration;
                    stopWatch.Stop();
                    fso.Close();
                }
            }
            // Удаление файла
            Thread thread = new Thread(delegate () { DeleteSeqFile(path); });
            thread.Start();
            return velocity;
        }
        /// <summary>
        /// Random 4K write test over a 1 GiB file for up to 15 seconds, returning MiB/s; tmr is
        /// started with the timed loop but not stopped here.
        /// </summary>
        public double write_file_4k(string path, HiPerfTimer tmr, System.ComponentModel.BackgroundWorker worker)
        {
            Random rnd = new Random();
            HiPerfTimer htimer = new HiPerfTimer();
            byte[] fileBytes_rnd = new byte[0x1000];
            generate_random_array(fileBytes_rnd);

            // Delete errors are ignored, and OpenOrCreate below then reuses the leftover file.
            try { if (File.Exists(path)) File.Delete(path); } 
            catch { }
            

            // Открытие файла w/ FILE_FLAG_NO_BUFFERING
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                DecompressFolder(dir);
            }
            W_f_4k = -1;
            using (SafeFileHandle handle = WinApiFunctions.CreateFile(path, FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.OpenOrCreate, file_flags, IntPtr.Zero))
            {
                Stopwatch stopWatch = new Stopwatch();
                if (handle.IsInvalid)
                    throw new IOException("Could not open file stream.", new Win32Exception());
                using (FileStream fso = new FileStream(handle, FileAccess.ReadWrite, 4096, false))
                {
                    // 1073737728 is 1 GiB minus 4096, so this untimed first write extends the file
                    // to 1 GiB and no timed write grows it.
                    fso.Position = 1073737728;
                    IAsyncResult result = fso.BeginWrite(fileBytes_rnd, 0, 4096, null, null);
                    // Polled every 900 ms so cancellation is honoured while the extension is
                    // written.
                    while (!result.IsCompleted)
                    {
                        if (worker.CancellationPending)
                        {
                            fso.Flush(false);
                            fso.Close();
                            fso.Dispose();
                            // Удаление файла
                            W_f_4k = 0;
                            Thread thread = new Thread(delegate () { DeleteSeqFile(path); });
                            thread.Start();
                            return 0;
                        }
                        Thread.Sleep(900);
                    }
                    // Timing starts only after the file has reached its full size.
                    tmr.Start(); stopWatch.Start(); htimer.Start();
                    for (int i = 0; i < 262144; i++)
                    {
                        if (stopWatch.ElapsedMilliseconds >= 15000) //15 s
                        {
                            W_f_4k = i;
                            break;
                        }
                        // Cancelling inside the loop returns 0 and leaves the file in place.
                        if ((i % 2048 == 0) && (worker.CancellationPending))
                        {
                            fso.Flush();
                            fso.Close();
                            return 0;
                        }
                        // Holds i + 1 while the write is in progress; the time-limit branch above
                        // stores i, the completed count.
                        W_f_4k = (i + 1);
                        long position = rnd.Next(262144);
                        fso.Position = (position * 4096);
                        fso.Write(fileBytes_rnd, 0, 4096);
                    }
                    fso.Flush();
                fso.Close();
                htimer.Stop();
            }
            stopWatch.Stop();
            }
            // Keeps the -1 setup value out of the speed formula.
            if (W_f_4k == -1) W_f_4k = 0;
            // Same whole-MiB conversion as read_file_4k: 10000 writes / 256 = 39 MiB, which over
            // 15 s gives 2.6 MiB/s.
            double velocity = (W_f_4k / 256) / htimer.Duration;
            return velocity;
        }
        /// <summary>
        /// Measures mean seconds per small random write: after extending the file to 1 GiB, it
        /// writes 512 bytes at random 4096-aligned offsets, up to 26214 writes or 20 seconds.
        /// </summary>
        public double write_access(string path, System.ComponentModel.BackgroundWorker worker)
        {
            if (File.Exists(path)) File.Delete(path);
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
                DecompressFolder(dir);
            }
            W_a = -1;
            Random rnd = new Random();
            HiPerfTimer htimer = new HiPerfTimer();


            // Never filled, so zeros are written.
            byte[] fileBytes_rnd = new byte[0x100000];

            double WrTime = 0;

            // write_access_delay
            using (SafeFileHandle handle = WinApiFunctions.CreateFile(path, FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.OpenOrCreate, file_flags, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                    throw new IOException("Could not open file stream.", new Win32Exception());
                Stopwatch stopWatch = new Stopwatch();

                using (FileStream fso = new FileStream(handle, FileAccess.ReadWrite, 4096, false))
                {
                    // Same untimed extension to 1 GiB as write_file_4k, done synchronously.
                    fso.Position = 1073737728;
                    fso.Write(fileBytes_rnd, 0, 4096);
                    stopWatch.Start();
                    htimer.Start();
                    for (int i = 0; i < 26214; i++)
                    {
                        if (stopWatch.Elapsed.TotalMilliseconds >= 20000)
                        {
                            W_a = i;
                            break;
                        }
                        // Cancellation only ends the loop, so a result is still returned from the
                        // writes done.
                        if (worker.CancellationPending)
                        {
                            break;
                        }
                        W_a = (i + 1);
                        int position = rnd.Next(262144);
                        fso.Position = position * 4096;
                        fso.Write(fileBytes_rnd, 0, 512);
                    }
                    fso.Flush();
                    fso.Close();
                }
                // Stopped after Flush and Close, so their time is part of the mean.
                htimer.Stop();
                // For example, 2 s over 400 writes gives 0.005 s each; no writes leaves 0.
                if (W_a > 0) WrTime = htimer.Duration / W_a;
                stopWatch.Stop();
            }
            if (W_a == -1) W_a = 0;
            Thread thread = new Thread(delegate () { DeleteSeqFile(path); });
            thread.Start();
            return WrTime;
        }
        /// <summary>
        /// Ignores path and reads from hdd.HddDeviceId instead, 512 bytes at random 4096-aligned
        /// offsets within the device's RealSize, up to 26214 reads or 20 seconds, returning mean
        /// seconds per read.
        /// </summary>
        public double read_access(string path, SystemHWMonitor.DevicesInfo.HDD hdd, System.ComponentModel.BackgroundWorker worker) 
        {
            // sw starts before the device is opened, so the 20-second limit includes the open,
            // while the measured time starts after it.
            Stopwatch sw = new Stopwatch();
            sw.Start();
            Random rand = new Random();
            HiPerfTimer time = new HiPerfTimer();
            byte[] bytes = new byte[1048576];
            R_a = 0;
            path = hdd.HddDeviceId;

            using (SafeFileHandle handle = WinApiFunctions.CreateFile(path, FileAccess.Read, FileShare.None, IntPtr.Zero, FileMode.Open, file_flags, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                {
                    // Unlike the other tests, an open failure shows a message box and returns -1
                    // instead of throwing.
                    MessageBox.Show("Could not open device: " + path, "Error!", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return -1;
                }

                time.Start();
                using (FileStream fileStream = new FileStream(handle, FileAccess.Read, 4096, false))
                {
                    for (int i = 0; i < 26214; i++)
                    {
                        if (sw.Elapsed.TotalMilliseconds >= 20000)
                        {
                            R_a = i;
                            break;
                        }
                        if (worker.CancellationPending)
                        {
                            break;
                        }
                        R_a = (i + 1);
                        // A random 4096-byte block index below RealSize / 4096: RealSize
                        // 1,000,000,000,000 and NextDouble 0.25 give block 61,035,156, byte offset
                        // 249,999,998,976.
                        long position = (long)(rand.NextDouble() * Convert.ToDouble(hdd.RealSize) / 4096);
                        fileStream.Position = position * 4096;
                        fileStream.Read(bytes, 0, 512);
                    }
                    fileStream.Close();
                }
                sw.Stop();
                time.Stop();
                // Mean seconds per read; 0 if nothing was read.
                return R_a > 0 ? time.Duration / R_a : 0;
            }            
        }
        /// <summary>
        /// Starts 64 threads, each writing 4096 random 4K blocks into its own 16 MiB file, and
        /// waits for all of them. The result is 1024 MiB, the total written, over the mean
        /// per-thread time: a mean of 2 s gives 512 MiB/s.
        /// </summary>
        public double Write_Async_4K(string path, System.ComponentModel.BackgroundWorker worker)
        {
            HiPerfTimer async_timer = new HiPerfTimer();
            async_timer.Start();
            Thread[] wThread = new Thread[64];
            // ThreadData gives each thread its own tempfile_N.bin beside path, so no two threads
            // share a file.
            for (int i = 0; i < 64; i++)
            {
                wThread[i] = new Thread(async_4k_write);
                ThreadData tp = new ThreadData(path, i, worker);
                wThread[i].Priority = ThreadPriority.AboveNormal;
                wThread[i].Start(tp);
            }
            double totalDuration = 0;
            for(int i=0; i < 64; i++)
            {
                wThread[i].Join(); // wait thread to finish
                // Joining first ensures that thread is done with its timer before Duration is
                // read.
                totalDuration += async_timers[i].Duration;
            }
            async_timer.Stop();
            // A thread's IOException is rethrown only after every thread has been joined.
            if (async_error != null) throw new IOException(async_error.Message, async_error);
            double meanDuration = totalDuration / 64;
            // Only path is named, but DeleteSeqFile removes its whole folder, taking every
            // thread's tempfile with it.
            if (worker.CancellationPending)
            {
                // delete temp files
                Thread thread2 = new Thread(delegate () { DeleteSeqFile(path, true); });
                thread2.Start();
            }
            // If no thread's timer ran, meanDuration is 0 and double division gives infinity
            // instead of throwing.
            return 1024/meanDuration;
        }
        public void async_4k_write(object o)
        {
            // A time seed alone would be the same for threads started within milliseconds.
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            Thread.BeginThreadAffinity();

            ThreadData threadData = (ThreadData)o;
            int threadNum = threadData.t_num;

            // Created before the file is opened so the caller always finds a timer here; if the
            // open fails it is never started, its Duration is 0, and the mean drops.
            async_timers[threadNum] = new HiPerfTimer(); // создание таймера для каждого потока

            string path = threadData.FilePath;
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                //Статическая блокировка объекта, когда в критическом участке создается каталог. Для многопоточности
                lock (_locker)
                {
                    // Rechecked under the lock because another thread may have made the folder
                    // meanwhile.
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                }
            }

            byte[] fileBytes_rnd = new byte[0x1000];
            generate_random_array(fileBytes_rnd);

            // A leftover file that can't be deleted is reused by OpenOrCreate.
            if (File.Exists(path)) { FileInfo temfile = new FileInfo(path); try { temfile.Delete(); } catch { } }
            SafeFileHandle handle = WinApiFunctions.CreateFile(path, FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.OpenOrCreate, file_flags, IntPtr.Zero);
            if (handle.IsInvalid)
            {
                // Returns without recording anything in async_error.
                return;
            }
            FileStream fso = new FileStream(handle, FileAccess.ReadWrite, 4096, false);
            // 16773120 is 16 MiB minus 4096, so the first write extends the file to 16 MiB,
            // covering every offset the timed loop uses.
            fso.Position = 16773120;

            IAsyncResult result = fso.BeginWrite(fileBytes_rnd, 0, 4096, null, null); // Запись первого блока синхронно, с целью выравнивания потоков. На вычисление скорости это не влияет

            while (!result.IsCompleted)
            {
                // Sleeps 150 ms before each cancellation check while the first write is pending.
                Thread.Sleep(150);
                if (threadData.worker.CancellationPending)
                {
                    fso.Flush();
                    fso.Close();
                    async_timers[threadNum].Stop();
                    return;
                }
            }

            async_timers[threadNum].Start(); // Начало замера скорости записи для данного потока

            try
            {
                for (int i = 0; i < 4096; i++)
                {
                    // Checked every 32 writes (128 KiB).
                    if ((i % 32 == 0) && (threadData.worker.CancellationPending))
                    {
                        fso.Flush();
                        fso.Close();
                        async_timers[threadNum].Stop(); // Досрочный выход с остановкой таймера
                        return;
                    }
                    // Zero-based, so a finished thread shows 4095.
                    A_4k_w[threadNum] = i;
                    // Blocks 0..4095, all within the 16 MiB already allocated.
                    int position = rnd.Next(4096);
                    fso.Position = position * 4096;
                    fso.Write(fileBytes_rnd, 0, 4096);
                }
                fso.Flush();
            }
            catch (IOException ex)
            {
                // A failed write, such as on a full disk, closes the file and is thrown again by
                // Write_Async_4K once every thread has ended.
                async_timers[threadNum].Stop();
                fso.Close();
                async_error = ex;
                return;
            }
            async_timers[threadNum].Stop(); // Остановка замера скорости записи этого потока
            fso.Close(); // Закрытие файла
            Thread.EndThreadAffinity();
        }
        /// <summary>
        /// Invokes the WMI Win32_Directory UnCompress method and returns its result code;
        /// backslashes are doubled because the object path is a WMI string literal, so C:\t becomes
        /// Name="C:\\t".
        /// </summary>
        public static uint DecompressFolder(string path)
        {
            using (ManagementObject directory = new ManagementObject("Win32_Directory.Name=\"" + path.Replace(@"\", @"\\") + "\""))
            {
                ManagementBaseObject outParams = directory.InvokeMethod("UnCompress", null, null);
                return ((uint)outParams.Properties["ReturnValue"].Value);
            }
        }
        /// <summary>
        /// Same lookup as HddTestSettings.GetFirstLogicalDiskPath with the disk passed in; it
        /// returns the last entry holding a colon, so "C:,D:" gives "D:\".
        /// </summary>
        public string GetFirstLogicalDiskPath(HDD hdd)
        {
            string tempathdderase = @"c:\";
            if (hdd != null && !string.IsNullOrEmpty(hdd.LogicalDisks))
            {
                if (hdd.LogicalDisks.Contains(','))
                {
                    string[] split = hdd.LogicalDisks.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                    for (int i = split.Length - 1; i >= 0; i--)
                    {
                        if (split[i].Contains(':'))
                        {
                            tempathdderase = split[i].Trim() + @"\";
                            break;
                        }
                    }
                }
                else tempathdderase = hdd.LogicalDisks.Trim() + @"\";
            }
            return tempathdderase;
        }
        /// <summary>
        /// Counts a file as locked when opening it for exclusive read throws IOException; a missing
        /// file counts as unlocked, and other exceptions pass to the caller.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            if (!file.Exists) return false;

            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
            return false;
        }
        /// <summary>
        /// Read counterpart of Write_Async_4K with the same 1024 / mean-seconds result; it reads
        /// the tempfile_N.bin files that the write test leaves in place unless cancelled.
        /// </summary>
        internal double Read_Async_4K(string path, BackgroundWorker bgw)
        {
            Thread[] rThread = new Thread[64];
            for (int i = 0; i < 64; i++)
            {
                ThreadData tp = new ThreadData(path, i, bgw);
                rThread[i] = new Thread(async_4k_read);
                rThread[i].Priority = ThreadPriority.AboveNormal;
                rThread[i].Start(tp);
            }
            double totalDuration = 0;
            for (int i = 0; i < 64; i++)
            {
                rThread[i].Join(); // wait threads to finish
                totalDuration += async_timers[i].Duration;
            }
            double meanDuration = totalDuration / 64;
            return 1024/meanDuration;
        }
        private void async_4k_read(object o)
        {
            Random rnd = new Random(Guid.NewGuid().GetHashCode());
            Thread.BeginThreadAffinity();

            ThreadData threadData = (ThreadData)o;
            int threadNum = threadData.t_num;

            async_timers[threadNum] = new HiPerfTimer(); // создание таймера для каждого потока

            string path = threadData.FilePath;

            byte[] fileBytes_rnd = new byte[0x1000];
            generate_random_array(fileBytes_rnd);
            // OpenOrCreate makes a missing file rather than failing, and reads past its end return
            // no data.
            SafeFileHandle handle = WinApiFunctions.CreateFile(path, FileAccess.ReadWrite, FileShare.None, IntPtr.Zero, FileMode.OpenOrCreate, file_flags, IntPtr.Zero);
            if (handle.IsInvalid)
            {
                return;
            }
            FileStream fso = new FileStream(handle, FileAccess.ReadWrite, 4096, false);
            fso.Position = 16773120;

            async_timers[threadNum].Start(); // Начало замера скорости чтения для данного потока

            for (int i = 0; i < 4096; i++)
            {
                if ((i % 32 == 0) && (threadData.worker.CancellationPending))
                {
                    fso.Flush();
                    fso.Close();
                    async_timers[threadNum].Stop(); // Досрочный выход с остановкой таймера
                    return;
                }
                A_4k_r[threadNum] = i;
                // Same block range, 0..4095, as the write threads.
                int position = rnd.Next(4096);
                fso.Position = position * 4096;
                fso.Read(fileBytes_rnd, 0, 4096);
            }
            fso.Flush();
            async_timers[threadNum].Stop(); // Остановка замера скорости чтения этого потока
            fso.Close(); // Закрытие файла
            Thread.EndThreadAffinity();
        }
    }
}
