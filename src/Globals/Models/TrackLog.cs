/*
 * Request and result of committing scanned barcodes through IDataStore.CreateTrackLogAsync. A
 * result with TrackLogEntryID 0 and an ErrorMessage reports failure: the mock returns one for an
 * empty ScanLog, and AzureDataStore returns one when the reply has no body or the server cannot be
 * reached.
 */
using System;
using System.Collections.Generic;

namespace IXLANO.GALTAZO.Shipper.Globals.Models
{
    public enum TrackLogCreateRequestAction
    {
        Progress,
        Completed
    }

    public class TrackLogScanLogEntry
    {
        public string Barcode { get; set; }
        public DateTime dttmScanUTC { get; set; }
    }

    public class TrackLogCreateRequest
    {
        public TrackLogCreateRequestAction Action { get; set; }
        public DateTime dttmLocal { get; set; }
        public string LocationName { get; set; }
        public string LocationCity { get; set; }
        public string LocationCountryCode { get; set; }
        public string TerminalIdentifier { get; set; }
        public List<TrackLogScanLogEntry> ScanLog { get; set; }
        public string Notes { get; set; }
    }

    public class TrackLogCreateResult
    {
        public int TrackLogEntryID { get; set; }
        public string ErrorMessage { get; set; }
    }
}
