// Part of the stand-ins for the directory services (user and subject directory): reads their small
// data files from the data folder next to this assembly (stubs/data, copied to the output).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NORSATIX.Isor.Common.Services
{
    internal static class DataFile
    {
        /// <summary>
        /// Radky souboru rozdelene strednikem; prazdne radky a radky s # na zacatku se vynechaji.
        /// </summary>
        public static List<string[]> Read(string fileName)
        {
            // CodeBase ukazuje na puvodni umisteni i kdyz ASP.NET sestavu stinove kopiruje.
            string folder = Path.GetDirectoryName(new Uri(typeof(DataFile).Assembly.CodeBase).LocalPath);
            return File.ReadAllLines(Path.Combine(folder, "data", fileName))
                .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Split(';'))
                .ToList();
        }
    }
}
