/*
 * One buffered barcode, whose ScanTime LocalDataStore sets to DateTime.UtcNow when it adds the
 * entry.
 */
using System;

namespace IXLANO.GALTAZO.Scanner.Models
{
    public class ScanLogEntry
    {
        public string Barcode { get; set; }

        /// <summary>
        /// UTC.
        /// </summary>
        public DateTime ScanTime { get; set; }
    }
}
