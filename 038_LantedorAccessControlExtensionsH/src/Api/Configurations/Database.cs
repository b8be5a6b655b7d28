/*
 * Converts card data between text and the device's identification and access database files
 * through the VertX API wrapper, with all files in the configuration manager's temp folder.
 * BuildCards writes the input text to a fixed-name file, writes format files, and asks the API to
 * build new database files, returning their paths and the API code. Dumping goes the other way:
 * database, format and card-set file names go to the API, and the converted output path comes
 * back, or null on failure.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Builder;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Device_Configuration;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api.Configurations
{
    public sealed class Database : DatabaseConfigBase
    {
        protected override string DumpFile()
        {
            // Blocks on .Result until the dump finishes, using the live database files rather than
            // the dump copies.
            return DumpFile(
                ConfigManager.FileLocationManager[ConfigurationFile.IdentificationDatabase].FileName,
                ConfigManager.FileLocationManager[ConfigurationFile.AccessDatabase].FileName,
                ConfigManager.FileLocationManager[ConfigurationFile.FormatFile].FileName,
                ConfigManager.FileLocationManager[ConfigurationFile.CardSetFile].FileName).Result;
        }

        /// <summary>
        /// Awaited variant that dumps the dump-copy database files instead of the live ones.
        /// </summary>
        internal async Task<string> RequestDumpCardFile()
        {
            return await DumpFile(
                ConfigManager.FileLocationManager[ConfigurationFile.DumpIdentificationDatabase].FileName,
                ConfigManager.FileLocationManager[ConfigurationFile.DumpAccessDatabase].FileName,
                ConfigManager.FileLocationManager[ConfigurationFile.FormatFile].FileName,
                ConfigManager.FileLocationManager[ConfigurationFile.CardSetFile].FileName);
        }

        private async Task<string> DumpFile(string sIdentFile, string sAccessFile, string sFormatFile, string sCardSetFile)
        {
            string sDecompiledFile = System.IO.Path.Combine(ConfigManager.TempFolder, "ConvertedDB");
            int iRtn = await VertXApi.DumpCardFile(m_vertxCardBuilder, ConfigManager.TempFolder, sIdentFile, sAccessFile, sFormatFile, sCardSetFile, "ConvertedDB", "ConversionLog", VertXConfiguration.Config.BuildDumpCardsLogLevel);

            // Needs both a zero API code and the output file on disk; otherwise callers get null.
            return iRtn == 0 && File.Exists(sDecompiledFile) ? sDecompiledFile : null;
        }

        private string InputCardFilenameWithPath()
        {
            return System.IO.Path.Combine(ConfigManager.TempFolder, "InputCard");
        }

        private VertXApiWrapper VertXApi
        {
            // The cast throws InvalidCastException if the base manager is not a VertXApiWrapper.
            get { return (VertXApiWrapper)VertXManager; } 
        }

        protected override int BuildCards(IVertXCardBuilder cardBuilder, string sInputFileContents, out string sIdentFilePath, out string sAccessFilePath)
        {
            using (System.IO.FileStream fs = System.IO.File.Create(InputCardFilenameWithPath()))
            {
                // ASCII encoding turns any non-ASCII character into '?'.
                Byte[] bytesToWrite = System.Text.Encoding.ASCII.GetBytes(sInputFileContents);
                fs.Write(bytesToWrite, 0, bytesToWrite.Length);
            }
            // Runs before the build call, which names the format and card-set files in the same
            // temp folder.
            WriteFormatFiles();

            int iRtn = VertXApi.BuildCards(
                cardBuilder, 
                ConfigManager.TempFolder,
                "InputCard",
                "NewIdentDB",
                "NewAccessDB",
                "Formats",
                "CardSets",
                "BuildCard.log", VertXConfiguration.Config.BuildDumpCardsLogLevel
                );

            // These paths are set even when iRtn is nonzero, so check the return code first.
            sIdentFilePath = System.IO.Path.Combine(ConfigManager.TempFolder, "NewIdentDB");
            sAccessFilePath = System.IO.Path.Combine(ConfigManager.TempFolder, "NewAccessDB");
            return iRtn;
        }

        public Database(IVertXCardBuilder cardBuilder, ConfigurationManagerBase oConfigManager)
            : base(cardBuilder, oConfigManager)
        {
        }
    }
}
