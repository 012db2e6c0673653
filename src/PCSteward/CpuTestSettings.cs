using System;

namespace PCSteward
{
    class CpuTestSettings
    {
        public int Memmory { get; set; }
        public int Loops { get; set; }
        public int Threads { get; set; }

        public CpuTestSettings()
        { }

        public CpuTestSettings(int memory,int loops,int threads)
        {
            Memmory = memory;
            Loops = loops;
            Threads = threads;
        }

        /// <summary>
        /// Parses text input; any field that fails IsDigits or is no whole number falls back to
        /// 100, 10 and 20 respectively.
        /// </summary>
        public CpuTestSettings( string memory , string loops , string threads)
        {
            // IsDigits also accepts punctuation, so "1.5" passes it and only int.TryParse
            // turns it down.
            int value;
            if (IsDigits(memory) && int.TryParse(memory, out value)) Memmory = value;
            else Memmory = 100;

            if (IsDigits(loops) && int.TryParse(loops, out value)) Loops = value;
            else Loops = 10;

            if (IsDigits(threads) && int.TryParse(threads, out value)) Threads = value;
            else Threads = 20;
        }


        /// <summary>
        /// True only when the string is non-empty and every character is a digit or punctuation;
        /// null and empty return false.
        /// </summary>
        public static bool IsDigits(string input)
        {
            if (!String.IsNullOrEmpty(input))
            {
                int i = 0;
                while (i < input.Length)
                {
                    if (!Char.IsDigit(input[i]) && !Char.IsPunctuation(input[i])) break;
                    i++;
                }
                if (i == input.Length) return true;
            }
            return false;
        }
    }
}
