/*
 * Chooses an IFilePersister for a file format, either from a FileTypes value or from a file name's
 * extension. Each call returns a new persister instance. Unknown types and extensions throw
 * UnsupportedFileException.
 */
using System;
using System.IO;

namespace MiraTo.D3Viewer.Core
{
    public class FilePersisterFactory
    {
        public enum FileTypes
        {
            Tdv, Hrx, Ols, Tdr, Vv3, Raw, Csv, Frn,
            Vk3
        }
        public static IFilePersister GetInstance(FileTypes enmType)
        {
            switch (enmType)
            {
                case FileTypes.Tdv:
                    return new TdvFilePersister();
                case FileTypes.Hrx:
                    return new HrxFilePersister();
                case FileTypes.Ols:
                    return new OlsFilePersister();
                case FileTypes.Tdr:
                    return new TdrFilePersister();
                case FileTypes.Vv3:
                    return new Vv3FilePersister();
                case FileTypes.Raw:
                    return new RawFilePersister();
                case FileTypes.Csv:
                    return new CsvFilePersister();
                case FileTypes.Frn:
                    return new FrnFilePersister();
                case FileTypes.Vk3:
                    return new Vk3FilePersister();
                default:
                    // Reached for integer values cast to FileTypes that name no member.
                    throw new UnsupportedFileException();
            }
        }

        /// <summary>
        /// The extension is taken from the last dot and upper-cased, so "scan.tdv" and "SCAN.TDV"
        /// both give a TdvFilePersister. FileInfo does not require the file to exist. A name
        /// without an extension has an empty Extension and ends in the exception.
        /// </summary>
        public static IFilePersister GetInstance(string strFileName)
        {
            FileInfo fi = new FileInfo(strFileName);
            string sExt = fi.Extension.ToUpper();
            if (String.Compare(sExt, ".TDV") == 0)
            {
                return new TdvFilePersister();
            }
            else if (String.Compare(sExt, ".HRX") == 0)
            {
                return new HrxFilePersister();
            }
            else if (String.Compare(sExt, ".OLS") == 0)
            {
                return new OlsFilePersister();
            }
            else if (String.Compare(sExt, ".TDR") == 0)
            {
                return new TdrFilePersister();
            }
            else if (String.Compare(sExt, ".VV3") == 0)
            {
                return new Vv3FilePersister();
            }
            else if (String.Compare(sExt, ".RAW") == 0)
            {
                return new RawFilePersister();
            }
            else if (String.Compare(sExt, ".CSV") == 0)
            {
                return new CsvFilePersister();
            }
            else if (String.Compare(sExt, ".FRN") == 0)
            {
                return new FrnFilePersister();
            }
            else if (String.Compare(sExt, ".VK3") == 0)
            {
                return new Vk3FilePersister();
            }
            // The file name is passed to the exception along with the error.
            throw new UnsupportedFileException(null, strFileName);
        }
    }
}
