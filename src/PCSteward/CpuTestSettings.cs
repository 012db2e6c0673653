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
        /// Parses text input; any field that fails IsDigits falls back to 100, 10 and 20
        /// respectively.
        /// </summary>
        public CpuTestSettings( string memory , string loops , string threads)
        {
            // IsDigits also accepts punctuation, so "1.5" passes here and int.Parse then throws a
            // FormatException.
            if (IsDigits(memory)) Memmory = int.Parse(memory);
            else Memmory = 100;

            if (IsDigits(loops)) Loops = int.Parse(loops);
            else Loops = 10;

            if (IsDigits(threads)) Threads = int.Parse(threads);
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
                    if (Char.IsDigit(input[i]) || Char.IsPunctuation(input[i])) { }
                    else break;
                    i++;
                    continue;
                }
                if (i == input.Length) return true;
            }
            return false;
        }
    }
}
