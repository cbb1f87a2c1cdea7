using System;
using System.IO;

namespace ZAP.Core
{
    /// <summary>
    /// Memory figures for leak checks, all in KB: the managed heap and the kernel's
    /// /proc/meminfo entries of the same names.
    /// </summary>
    public class ZMemory
    {
        public class MemoryInfo
        {
            public int ManagedTotal;
            public int Committed_AS;
            public int MemFree;
        }

        public static MemoryInfo GetMemoryStats()
        {
            MemoryInfo info = new MemoryInfo();
            info.ManagedTotal = (int)(GC.GetTotalMemory(false) / 1024);
            // Lines read "Name:   1234 kB".
            foreach (string line in File.ReadAllLines("/proc/meminfo"))
            {
                string[] parts = line.Split(new char[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "Committed_AS")
                    info.Committed_AS = int.Parse(parts[1]);
                else if (parts[0] == "MemFree")
                    info.MemFree = int.Parse(parts[1]);
            }
            return info;
        }
    }
}
