using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Builder;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;
using Lantedor.AccessControl.Extensions.Interfaces;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api
{
    /// <summary>
    /// A unit's card database: built on this server from the cardholders whose rights reach the unit,
    /// then sent to it (its indexing tasks restart to take it); the unit's configuration (CfgFile)
    /// tells whether it holds one.
    /// </summary>
    public abstract class DatabaseConfigBase
    {
        /// <summary>A card of the database last sent, by its id in the unit (its index + 1).</summary>
        public class Credential
        {
            public Credential(uint internalId, UnitCredential card)
            {
                InternalId = internalId;
                Card = card;
            }

            public uint InternalId { get; private set; }

            public UnitCredential Card { get; private set; }
        }

        protected readonly IVertXCardBuilder m_vertxCardBuilder;
        private SortedDictionary<uint, Credential> m_credentials = new SortedDictionary<uint, Credential>();

        protected DatabaseConfigBase(IVertXCardBuilder cardBuilder, ConfigurationManagerBase configManager)
        {
            m_vertxCardBuilder = cardBuilder;
            ConfigManager = configManager;
        }

        public ConfigurationManagerBase ConfigManager { get; private set; }

        public VertXApiBase VertXManager => ConfigManager.VertXManager;

        /// <summary>The unit's configuration was read and names its database.</summary>
        public bool DatabaseReady { get; private set; }

        /// <summary>The number of cards a unit holds, by its memory.</summary>
        public static int CredentialsLimit(ExpansionType expansionType, bool usePreIndexAndReloadDbCommands)
        {
            var limit = expansionType == ExpansionType.FileSystem ? 250000 : 44000;
            return usePreIndexAndReloadDbCommands ? limit : limit / 2;
        }

        /// <summary>Reads the unit's CfgFile, which names its database files.</summary>
        public async Task<bool> RetrieveConfigAsync(CancellationToken token)
        {
            DatabaseReady = await ConfigManager.CfgFileConfig.RetrieveConfigAsync(token);
            return DatabaseReady;
        }

        /// <summary>
        /// Builds the database of these cards and sends both files to the unit; the card count, or
        /// -1 when the build or a transfer failed (the unit keeps its previous database).
        /// </summary>
        public int BuildAndSend(IEnumerable<UnitCredential> credentials, ISet<GatewayTask> tasksToRestart)
        {
            var input = string.Join(Environment.NewLine, credentials.Select(c => c.Cardholder + "," + c.FacilityCode + "," + c.CardNumber));
            string identPath, accessPath;
            if (BuildCards(m_vertxCardBuilder, input, out identPath, out accessPath) != 0)
                return -1;
            var ident = ConfigManager.FileLocationManager[ConfigurationFile.IdentificationDatabase];
            var access = ConfigManager.FileLocationManager[ConfigurationFile.AccessDatabase];
            File.Copy(identPath, ident.FileName, true);
            File.Copy(accessPath, access.FileName, true);
            if (!ConfigManager.FileCache.Store(ident.RemotePath) || !ConfigManager.FileCache.Store(access.RemotePath))
                return -1;
            tasksToRestart.Add(GatewayTask.DB_TMP_INDEX);
            tasksToRestart.Add(GatewayTask.DB_INDEX);
            var cards = credentials.ToList();
            var sent = new SortedDictionary<uint, Credential>();
            foreach (var fields in File.ReadAllLines(identPath).Where(l => l.Length > 0).Select(l => l.Split(',')))
            {
                var card = cards.First(c => c.FacilityCode.ToString() == fields[1] && c.CardNumber.ToString() == fields[2]);
                var id = uint.Parse(fields[3]) + 1;
                sent[id] = new Credential(id, card);
            }
            m_credentials = sent;
            return sent.Count;
        }

        /// <summary>The card the unit names by that id, from the database last sent; null when unknown.</summary>
        public Credential FindCredential(uint internalId)
        {
            Credential credential;
            return m_credentials.TryGetValue(internalId, out credential) ? credential : null;
        }

        /// <summary>The unit's database as its input (the cached copies): the file's path, or null.</summary>
        protected abstract string DumpFile();

        protected abstract int BuildCards(IVertXCardBuilder cardBuilder, string sInputFileContents, out string sIdentFilePath, out string sAccessFilePath);

        /// <summary>Writes the card formats the unit reads (the 26-bit one) into the working folder.</summary>
        protected void WriteFormatFiles()
        {
            File.WriteAllText(Path.Combine(ConfigManager.TempFolder, "Formats"), VertXCardBuilder.DefaultFormat + ",26,8,16" + Environment.NewLine);
            File.WriteAllText(Path.Combine(ConfigManager.TempFolder, "CardSets"), "1," + VertXCardBuilder.DefaultFormat + Environment.NewLine);
        }
    }
}
