using System;
using System.Runtime.InteropServices;

namespace LanleZa.ZalsanixSdk
{
    public class ZalsanixSdkWrapper
    {
        #region Enums
        public enum PVDLL_TYPE { TYPE_WEB_SDK }
        /// <summary>
        /// Commands come in blocks of 16: live 0x00, replay 0x10, actions 0x20, camera control
        /// 0x30, audio 0x50, status 0x70, server requests 0x80 and downloads/archives 0x90. For
        /// example, REPLAY_STOP = 20 is 0x14, the fifth code of the replay block.
        /// </summary>
        public enum CommandesTypes
        {
            LIVE = 0,
            LIVE_STOP = 1,
            REPLAY = 16,
            REPLAY_INFO = 17,
            REPLAY_POS = 18,
            REPLAY_PLAY = 19,
            REPLAY_STOP = 20,
            ACTION_START = 32,
            ACTION_STOP = 33,
            COMMANDE = 48,
            COMMANDE_STOP = 49,
            COMMANDE_180 = 50,
            COMMANDE_FOCUS_TOGGLE = 51,
            COMMANDE_FOCUSP = 52,
            COMMANDE_FOCUSM = 53,
            COMMANDE_CJOUR_AUTO = 54,
            COMMANDE_CJOUR_MANU = 55,
            COMMANDE_CJOURP = 56,
            COMMANDE_CJOURM = 57,
            COMMANDE_PRESET = 58,
            COMMANDE_FONCTION = 59,
            COMMANDE_MOUVEMENT = 60,
            COMMANDE_COMMUTATION = 61,
            AUDIO = 80,
            AUDIO_START_LISTEN = 81,
            AUDIO_STOP_LISTEN = 82,
            STATUS_REFRESH = 112,
            REQUEST_SET_TIME = 128,
            REQUEST_ACTION_CAM = 129,
            REQUEST_ACTION_RELAY = 130,
            REQUEST_ACTION_SOUND = 131,
            REQUEST_ACTION_MARK = 132,
            REQUEST_START_PLATES = 133,
            REQUEST_STOP_PLATES = 134,
            DOWNLOAD_SET = 144,
            ARCHIVES_LIST = 149,
            DEL_ARCHIVES = 150
        }
        /// <summary>
        /// These are the values found in PVDLL_S_Archives.uiState.
        /// </summary>
        public enum DownloadStates
        {
            DL_STATE_CANCELLED = 0,
            DL_STATE_WAITING = 1,
            DL_STATE_DOWNLOADING = 2,
            DL_STATE_ENDED = 3,
            DL_STATE_ERROR = 4
        }
        /// <summary>
        /// These are the values found in PVDLL_S_Archives.uiError. The numbers are not contiguous,
        /// so test against the named members rather than against ranges.
        /// </summary>
        public enum ErrorDownload
        {
            DL_ERR_NONE = 0,
            DL_ERR_FILE = 5,
            DL_ERR_READ_FILE = 8,
            DL_ERR_NETWORK = 9,
            DL_ERR_NO_FILE_OR_NO_VIDEO = 11,
            DL_ERR_WAITING = 20,
            DL_ERR_CREATING = 21,
            DL_ERR_CAMERA_UNAVALAIBLE = 151,
            DL_ERR_START_DATE_SUP_END_DATE = 152,
            DL_ERR_START_DATE_SUP_ACTUAL_DATE = 153,
            DL_ERR_END_DATE_SUP_ACTUAL_DATE = 154,
            DL_ERR_DOWNLOAD_LIST_FULL = 162
        }
        /// <summary>
        /// This is the ID returned through PVDLL_GetMessage. Every value except MSG_NO_MSG and
        /// MSG_DECONNECTED is a reason a connection failed or was refused.
        /// </summary>
        public enum MessagesTypes
        {
            MSG_NO_MSG = 0,                     // Aucun message
            MSG_CONN_LOG = 1,                     // Erreur de login
            MSG_CONN_IP = 2,                     // Adresse IP non trouvée
            MSG_CONN_SERVER_OLD = 3,                     // Le serveur est en version obsolette
            MSG_CONN_SERVER_OUT = 4,                     // Le serveur est hors-service
            MSG_CONN_FORBIDDEN = 5,                     // Accès refusé par le serveur (problèmes d'autorisations)
            MSG_CONN_TIMEOUT = 6,                     // Pas de réponse du serveur (vitesse réseaux insuffisantes, timeout maxi > 1min)
            MSG_CONN_DECODE = 7,                     // Press n'est pas pu se décoder (très rare)
            MSG_CONN_SERVER_BUSY = 8,                   // Le serveur ne peut pas accepter de nouvelles connexions (max atteint déjà trop de connexions)
            MSG_CONN_LOG_USED = 9,                    // Un autre utilisateur utilise déjà le même login en mode mono-session
            MSG_CONN_SERVER_REFUSED = 10,                    // La sécurité du serveur a détecté un problème avec cette connexion et va la refuser
            MSG_CONN_CALEND_OUT_USER = 11,                    // Il n'y a pas d'autorisation de connexion au serveur à ce moment car hors calendrier
            MSG_CONN_SERVER_BLOCKED_ACCESS = 12,                    // Il y a déjà 10 tentatives de connexions échouées au serveur, il faut attendre la libération des accès
            MSG_CONN_CONTACT_OFF_GLB = 13,                    // Le serveur est hors contact
            MSG_CONN_TS_OFF = 14,                    // Le transfcoder est absent
            MSG_CONN_CALEND_OUT_GLB = 15,                    // Le calendrier de disponibilité du serveur est hors-service
            MSG_CONN_LICENSE_USER = 16,                    // Aucune licence d'accès disponible pour le login utilisé
            MSG_CONN_LICENSE_GLB = 17,                    // Aucune licence d'accès disponible pour le serveur
            MSG_CONN_CONTACT_OFF_USER = 18,                    // Le contact est hors-service pour le compte de login utilisé (contact entre camera et serveur ou transcoder)
            MSG_DECONNECTED = 19                     // Une déconnexion du serveur est en cours
        }
        /// <summary>
        /// The gaps are kept explicit so each value stays fixed to its number.
        /// </summary>
        public enum TH_EventTypes
        {
            MESSAGE = 0,
            CONNECTION = 1,
            PICTURE = 2,
            REPLAY = 3,
            STATUS = 4,
            ALARM = 5,
            AUDIO = 6,
            ARCHIVES = 7,
            PLATES = 8,
            KILL = 9
        }
        /// <summary>
        /// UNUSED2 and UNUSED3 hold positions 4 and 5 so that KILLER stays at 6.
        /// </summary>
        public enum TH_Glb_EventTypes
        {
            ALARM = 0,
            AUTOTEST = 1,
            GEOLOC = 2,
            DOWNLOAD = 3,
            UNUSED2 = 4,
            UNUSED3 = 5,
            KILLER = 6,
        }
        #endregion
        #region Structures
        // Structure pour la connection des serveurs
        [StructLayout(LayoutKind.Explicit)]
        public struct PVDLL_S_Connect
        {
            /// <summary>
            /// Explicit offsets fix the native layout. Each offset equals the previous offset plus
            /// the previous field's size, e.g. 0 + 128 bytes gives 132 for cLogin, and 132 + 32
            /// gives 164.
            /// </summary>
            [FieldOffset(0)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public sbyte[] cAddress;                // Adresse IP

            [FieldOffset(128)]
            public uint uiPort;                     // Port IP

            [FieldOffset(132)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public sbyte[] cLogin;                  // Login

            [FieldOffset(164)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public sbyte[] cPassword;               // Mot de passe

            [FieldOffset(196)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public sbyte[] cName;                   // Nom de la connexion

            [FieldOffset(228)]
            public uint uiBandwidth;                // Débit maximum de la connexion [en bit/s]

            [FieldOffset(232)]
            public uint uiLicense;                  // Licence de la connexion

            [FieldOffset(236)]
            public uint uiNetworkType;              // Type de systeme réseaux JVM/420/NVR (cf types d'information)

            [FieldOffset(240)]
            public uint uiNetworkSerialNumber;      // Numéros de série du transcodeur JVC ou du VM420 ou du NVR

            [FieldOffset(244)]
            public uint uiNetworkPort;              // Port TCP de la remote ALARMS 420, généralement c'est 21

            [FieldOffset(248)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public sbyte[] cNetworkString1;         // Adresse réseau (le protocole est donné avec le Type réseaux)

            [FieldOffset(376)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public sbyte[] cNetworkString2;         // Login 420

            [FieldOffset(440)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public sbyte[] cNetworkString3;         // Mot de passe 420

            [FieldOffset(472)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public sbyte[] cNetworkString4;         // Unused

            /// <summary>
            /// The 58 uints take 232 bytes, so the structure is 504 + 232 = 736 bytes in total.
            /// </summary>
            [FieldOffset(504)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 58)]
            public uint[] uiUnused;

            /// <summary>
            /// Every fixed buffer is allocated at exactly its SizeConst length, because a
            /// ByValArray shorter than SizeConst cannot be marshalled. Strings are copied one char
            /// per byte into buffers that start zeroed. A string shorter than its buffer is
            /// therefore followed by zeros. A string that fills the buffer exactly leaves no zero
            /// after it. A longer string makes Array.Copy throw an ArgumentException.
            /// </summary>
            public PVDLL_S_Connect(string strAdIp = "", uint uiConnectionPort = 0, string strLogin = "", string strPwd = "", string strName = "", uint uiBand = 0, uint uiLic = 0, uint uiTypeNetwork = 0, string strNetworkString1 = "", string strNetworkString2 = "", string strNetworkString3 = "", string strNetworkString4 = "", uint uiSerialNumber = 0, uint uiPortNetwork = 21)
            {
                cAddress = new sbyte[128];
                Array.Clear(cAddress, 0, cAddress.Length);
                uiPort = uiConnectionPort;

                cLogin = new sbyte[32];
                Array.Clear(cLogin, 0, cLogin.Length);
                cPassword = new sbyte[32];
                Array.Clear(cPassword, 0, cPassword.Length);
                cName = new sbyte[32];
                Array.Clear(cName, 0, cName.Length);

                uiBandwidth = uiBand;
                uiLicense = uiLic;

                uiNetworkType = uiTypeNetwork;
                uiNetworkSerialNumber = uiSerialNumber;
                uiNetworkPort = uiPortNetwork;
                cNetworkString1 = new sbyte[128];
                Array.Clear(cNetworkString1, 0, cNetworkString1.Length);
                cNetworkString2 = new sbyte[64];
                Array.Clear(cNetworkString2, 0, cNetworkString2.Length);
                cNetworkString3 = new sbyte[32];
                Array.Clear(cNetworkString3, 0, cNetworkString3.Length);
                cNetworkString4 = new sbyte[32];
                Array.Clear(cNetworkString4, 0, cNetworkString4.Length);

                uiUnused = new uint[58];
                Array.Clear(uiUnused, 0, uiUnused.Length);

                // strAdIp, strLogin, strPwd and strName are not null-checked, so a null value
                // throws here. Only the four network strings below are skipped when null or empty.
                sbyte[] _Ad = Array.ConvertAll(strAdIp.ToCharArray(), new Converter<char, sbyte>(CharToByte));
                Array.Copy(_Ad, 0, cAddress, 0, _Ad.Length);

                sbyte[] _L = Array.ConvertAll(strLogin.ToCharArray(), new Converter<char, sbyte>(CharToByte));
                Array.Copy(_L, 0, cLogin, 0, _L.Length);

                sbyte[] _P = Array.ConvertAll(strPwd.ToCharArray(), new Converter<char, sbyte>(CharToByte));
                Array.Copy(_P, 0, cPassword, 0, _P.Length);

                sbyte[] _N = Array.ConvertAll(strName.ToCharArray(), new Converter<char, sbyte>(CharToByte));
                Array.Copy(_N, 0, cName, 0, _N.Length);

                // An empty or null network string leaves its buffer all zeros.
                if (!string.IsNullOrEmpty(strNetworkString1))
                {
                    sbyte[] _network1 = Array.ConvertAll(strNetworkString1.ToCharArray(), new Converter<char, sbyte>(CharToByte));
                    Array.Copy(_network1, 0, cNetworkString1, 0, _network1.Length);
                }

                if (!string.IsNullOrEmpty(strNetworkString2))
                {
                    sbyte[] _network2 = Array.ConvertAll(strNetworkString2.ToCharArray(), new Converter<char, sbyte>(CharToByte));
                    Array.Copy(_network2, 0, cNetworkString2, 0, _network2.Length);
                }

                if (!string.IsNullOrEmpty(strNetworkString3))
                {
                    sbyte[] _network3 = Array.ConvertAll(strNetworkString3.ToCharArray(), new Converter<char, sbyte>(CharToByte));
                    Array.Copy(_network3, 0, cNetworkString3, 0, _network3.Length);
                }

                if (!string.IsNullOrEmpty(strNetworkString4))
                {
                    sbyte[] _network4 = Array.ConvertAll(strNetworkString4.ToCharArray(), new Converter<char, sbyte>(CharToByte));
                    Array.Copy(_network4, 0, cNetworkString4, 0, _network4.Length);
                }
            }

            /// <summary>
            /// The cast keeps only the low 8 bits of the UTF-16 char. Characters above 0x7F become
            /// negative sbyte values, and characters above 0xFF lose their high byte, so only ASCII
            /// text survives unchanged.
            /// </summary>
            public sbyte CharToByte(char c)
            {
                return (sbyte)c;
            }
        };

        // Structure pour les paramètres en retour (cf commande PVDLL_GetParameters)
        [StructLayout(LayoutKind.Explicit)]
        public struct PVDLL_S_System_Parameters
        {
            /// <summary>
            /// The offsets follow the field sizes: uiVideoState at 44 holds 64 uints (256 bytes),
            /// ending at 300. The structure totals 10540 + 512 = 11052 bytes.
            /// </summary>
            [FieldOffset(0)]
            public uint uiID_Connection;        // ID de la connexion pour laquelle on requête les paramètres

            [FieldOffset(4)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public sbyte[] cSystemName;         // Nom du serveur

            [FieldOffset(36)]
            public uint uiVersionNum;           // Version du serveur (0 = Inconnu)

            [FieldOffset(40)]
            public uint uiNbVideo;              // Nombre de caméras

            [FieldOffset(44)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public uint[] uiVideoState;         // Etat de chaque caméra (Disabled / Enabled / Error)

            /// <summary>
            /// 2048 bytes is 64 channels times 32 bytes per label, which is the 32 * 64 used in the
            /// constructor.
            /// </summary>
            [FieldOffset(300)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
            public sbyte[] cVideoLabel;         // Chaine de caractères du label de chaque canal (32 byte max)

            /// <summary>
            /// 7680 bytes is 64 * 15 * 8, that is 120 labels of 64 bytes, so the next field starts
            /// at 2348 + 7680 = 10028.
            /// </summary>
            [FieldOffset(2348)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7680)]
            public sbyte[] cActionLabel;        // Chaine de caractères du label de chaque actions (Séparateur ;) (64 byte max par chaine)

            [FieldOffset(10028)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public uint[] uiRights;             // Autorisation utilisateur (cf types d'information)

            [FieldOffset(10540)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public uint[] uiUnused;

            /// <summary>
            /// The short parameter is not read. A C# struct of this language version cannot declare
            /// a parameterless constructor, and default() would leave every array null.
            /// </summary>
            public PVDLL_S_System_Parameters(short no)
            {
                uiID_Connection = 0;
                cSystemName = new sbyte[32];
                Array.Clear(cSystemName, 0, cSystemName.Length);
                uiVersionNum = 0;
                uiNbVideo = 0;
                uiVideoState = new uint[64];
                Array.Clear(uiVideoState, 0, uiVideoState.Length);
                cVideoLabel = new sbyte[32 * 64];
                Array.Clear(cVideoLabel, 0, cVideoLabel.Length);
                cActionLabel = new sbyte[64 * 15 * 8];
                Array.Clear(cActionLabel, 0, cActionLabel.Length);
                uiVideoState = new uint[128];
                Array.Clear(uiVideoState, 0, uiVideoState.Length);
                uiRights = new uint[128];
                Array.Clear(uiRights, 0, uiRights.Length);
                uiUnused = new uint[128];
                Array.Clear(uiUnused, 0, uiUnused.Length);
            }
        }

        // Structure pour les status au retour (cf commande PVDLL_GetStatus)
        [StructLayout(LayoutKind.Explicit)]
        public struct PVDLL_S_System_Status
        {
            [FieldOffset(0)]
            public uint uiID_Connection;        // ID de la connexion pour laquelle on requête les paramètres

            [FieldOffset(4)]
            public uint uiSerialNumber;         // Numéros de série du serveur

            [FieldOffset(8)]
            public uint uiRAM_Mo;               // Taille en Mo de la RAM du serveur

            [FieldOffset(12)]
            public uint uiRAM_Percent;          // Pourcentage d'utilisation de la RAM du serveur

            [FieldOffset(16)]
            public uint uiCPU_Percent;          // Pourcentage d'utilisation du CPU du serveur

            /// <summary>
            /// Only the first uiNbRelay entries of uiRelayState are meaningful, out of the 32
            /// slots.
            /// </summary>
            [FieldOffset(20)]
            public uint uiNbRelay;              // Nombre de relais

            [FieldOffset(24)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public uint[] uiRelayState;         // Normal / Activé / Erreur

            /// <summary>
            /// Only the first uiNbAlarm entries of uiAlarmState are meaningful, out of the 32
            /// slots.
            /// </summary>
            [FieldOffset(152)]
            public uint uiNbAlarm;              // Nombre d'alarmes

            [FieldOffset(156)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public uint[] uiAlarmState;         // Normal / Activé / Erreur

            [FieldOffset(284)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public uint[] uiVideoState;         // Actif / Inactif

            [FieldOffset(540)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 240)]
            public uint[] uiActionState;        // Disponible / Interdit

            [FieldOffset(1500)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public uint[] uiUnused;

            /// <summary>
            /// The short parameter is not read. It exists so the arrays can be allocated at their
            /// marshalled sizes.
            /// </summary>
            public PVDLL_S_System_Status(short no)
            {
                uiID_Connection = 0;
                uiSerialNumber = 0;
                uiRAM_Mo = 0;
                uiRAM_Percent = 0;
                uiCPU_Percent = 0;
                uiNbRelay = 0;
                uiRelayState = new uint[32];
                Array.Clear(uiRelayState, 0, uiRelayState.Length);
                uiNbAlarm = 0;
                uiAlarmState = new uint[32];
                Array.Clear(uiAlarmState, 0, uiAlarmState.Length);
                uiVideoState = new uint[64];
                Array.Clear(uiVideoState, 0, uiVideoState.Length);
                uiActionState = new uint[240];
                Array.Clear(uiActionState, 0, uiActionState.Length);
                uiUnused = new uint[128];
                Array.Clear(uiUnused, 0, uiUnused.Length);
            }
        }

        // Structure image (cf commande PVDLL_Picture)
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct PVDLL_S_Picture
        {
            [FieldOffset(0)]
            public uint uiStatus;               // Etat de l'image

            /// <summary>
            /// Camera and channel numbers are zero-based, so 0 is the first camera.
            /// </summary>
            [FieldOffset(4)]
            public uint uiNumCamera;            // Numéros de la caméra pour laquelle il faut la récupérer (0 = 1)

            [FieldOffset(8)]
            public uint uiNumChannel;           // Numéros de la voie pour laquelle il faut la récupérer (0 = 1)

            [FieldOffset(12)]
            public uint uiMode;                 // Mode de récupération (cf types d'information)

            [FieldOffset(16)]
            public uint uiType;                 // Type d'image (0 = OCS, 1 = BMP)

            [FieldOffset(20)]
            public uint uiQuality;              // Qualité d'image (0 = ...100 = Max)

            [FieldOffset(24)]
            public uint uiX_Resolution;         // Résolution de la prise X

            [FieldOffset(28)]
            public uint uiY_Resolution;         // Résolution de la prise Y

            [FieldOffset(32)]
            public uint uiPictureNumber;        // Numéros de l'image en cours de transmission

            [FieldOffset(36)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public sbyte[] sbTime;              // Date de prise

            /// <summary>
            /// 36 + 16 bytes of sbTime gives 52. The 64 unused uints (256 bytes) then end at 308,
            /// where uiLen begins.
            /// </summary>
            [FieldOffset(52)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public uint[] uiUnused;

            [FieldOffset(308)]
            public uint uiLen;                  // Longueur de l'image qui va être envoyé
            /// <summary>
            /// The memory here belongs to the native library. Copy out uiLen bytes before keeping
            /// the data; do not hold on to the pointer itself.
            /// </summary>
            [FieldOffset(312)]
            public byte* pData;                 // Pointeur pour l'image qui va être envoyé

            /// <summary>
            /// The short parameter is not read. It forces the arrays to be allocated at their
            /// marshalled sizes.
            /// </summary>
            public PVDLL_S_Picture(short no)
            {
                uiStatus = 0;
                uiNumCamera = 0;
                uiNumChannel = 0;
                uiMode = 0;
                uiType = 0;
                uiQuality = 0;
                uiX_Resolution = 0;
                uiY_Resolution = 0;
                uiPictureNumber = 0;
                sbTime = new sbyte[16];
                Array.Clear(sbTime, 0, sbTime.Length);
                uiUnused = new uint[64];
                Array.Clear(uiUnused, 0, uiUnused.Length);

                uiLen = 0;
                pData = null;
            }

            /// <summary>
            /// This copies the descriptive fields and clones the arrays so the two structures share
            /// no buffer. uiLen and pData are always reset in the target, so a copy never points at
            /// native image memory. The target keeps its own arrays when the source arrays are
            /// null.
            /// </summary>
            public void CopyTo(ref PVDLL_S_Picture pVDLL_S_Picture)
            {
                pVDLL_S_Picture.uiStatus = uiStatus;
                pVDLL_S_Picture.uiNumCamera = uiNumCamera;
                pVDLL_S_Picture.uiNumChannel = uiNumChannel;
                pVDLL_S_Picture.uiMode = uiMode;
                pVDLL_S_Picture.uiType = uiType;
                pVDLL_S_Picture.uiQuality = uiQuality;
                pVDLL_S_Picture.uiX_Resolution = uiX_Resolution;
                pVDLL_S_Picture.uiY_Resolution = uiY_Resolution;
                pVDLL_S_Picture.uiPictureNumber = uiPictureNumber;
                if (sbTime != null)
                {
                    pVDLL_S_Picture.sbTime = new sbyte[sbTime.Length];
                    sbTime.CopyTo(pVDLL_S_Picture.sbTime, 0);
                }

                if (uiUnused != null)
                {
                    pVDLL_S_Picture.uiUnused = new uint[uiUnused.Length];
                    uiUnused.CopyTo(pVDLL_S_Picture.uiUnused, 0);
                }
                pVDLL_S_Picture.uiLen = 0;
                pVDLL_S_Picture.pData = null;
            }
        };

        // Structure envoi de requetes replay (cf commande PVDLL_Request)
        [StructLayout(LayoutKind.Explicit)]
        public struct PVDLL_S_Replay
        {
            [FieldOffset(0)]
            public uint uiNumCamera;            // Numéros de la caméra pour laquelle il faut la récupérer (0 = 1)

            [FieldOffset(4)]
            public uint uiNumChannel;           // Numéros de la voie pour laquelle il faut la récupérer (0 = 1)

            [FieldOffset(8)]
            public uint uiType;                 // Type de récupération (cf Types d'information)

            [FieldOffset(12)]
            public uint uiQuality;              // Qualité d'image (0 = ...100 = Max)

            [FieldOffset(16)]
            public uint uiPlayMode;             // Mode de lecture (cf Types d'infomation)

            [FieldOffset(20)]
            public int iPlaySpeed;              // Vitesse de lecture

            [FieldOffset(24)]
            public uint uiX_Resolution;         // Résolution de la prise X

            [FieldOffset(28)]
            public uint uiY_Resolution;         // Résolution de la prise Y

            [FieldOffset(32)]
            public uint uiYear;                 // Année de la date

            /// <summary>
            /// The month, day, hour and minute are packed single bytes at 36 to 39, so uiSecond can
            /// start at 40. Do not widen these fields.
            /// </summary>
            [FieldOffset(36)]
            public byte byMonth;                // Mois de la date

            [FieldOffset(37)]
            public byte byDay;                  // Jour de la date

            [FieldOffset(38)]
            public byte byHour;                 // Heure de la date

            [FieldOffset(39)]
            public byte byMinute;               // Minute de la date

            [FieldOffset(40)]
            public uint uiSecond;               // Seconde de la date

            [FieldOffset(44)]
            public uint uiMilliSecond;          // Milliseconde de la date

            /// <summary>
            /// 48 + 256 bytes gives a total of 304 bytes.
            /// </summary>
            [FieldOffset(48)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public uint[] uiUnused;

            /// <summary>
            /// The short parameter is not read. Any zero field is sent to the native side as 0.
            /// </summary>
            public PVDLL_S_Replay(short no)
            {
                uiNumCamera = 0;
                uiNumChannel = 0;
                uiType = 0;
                uiType = 0;
                uiQuality = 0;
                uiPlayMode = 0;
                iPlaySpeed = 0;
                uiX_Resolution = 0;
                uiY_Resolution = 0;
                uiYear = 0;
                byMonth = 0;
                byDay = 0;
                byHour = 0;
                byMinute = 0;
                uiSecond = 0;
                uiMilliSecond = 0;
                uiUnused = new uint[64];
                Array.Clear(uiUnused, 0, uiUnused.Length);
            }
        };

        // Structure envoi de commandes (cf commande PVDLL_Request)
        [StructLayout(LayoutKind.Explicit)]
        public struct PVDLL_S_Commande
        {
            [FieldOffset(0)]
            public uint uiMode;                 // Mode de récupération (cf Types d'information)

            [FieldOffset(4)]
            public uint uiNumCam;               // Numéros de la caméra pour laquelle il faut la récupérer (0 = 1)

            /// <summary>
            /// Four signed bytes at offsets 8 to 11 let negative values express the opposite
            /// direction, e.g. cPan = -63 is full speed to the left.
            /// </summary>
            [FieldOffset(8)]
            public sbyte cPan;                  // Commandes gauche-droite (-63 / +63)

            [FieldOffset(9)]
            public sbyte cTilt;                 // Commandes haut-bas (-63 / +63)

            [FieldOffset(10)]
            public sbyte cZoom;                 // Commandes zoom avant-arrière (-63 / +63)

            [FieldOffset(11)]
            public sbyte cTrans;                // Commandes translation en mode joystick (-63 / +63)
                                                //		-2 = Up channel
                                                //		-1 = Down channel
                                                //		0 = Normal speed PTZ 1X :		Focus, Channel, Auto center
                                                //		1 = Normal speed PTZ 4X :		Focus, Channel, Auto center	
                                                //		2 = Normal speed PTZ 16X :		Focus, Channel
                                                //		3 = Normal speed PTZ 64X :		Focus, Channel
                                                //		10 = Speeddome speed PTZ 1X:	Focus, Channel
                                                //		11 = Speeddome speed PTZ 4X:	Focus, Channel
                                                //		12 = Speeddome speed PTZ 16X:	Focus, Channel
                                                //		13 = Speeddome speed PTZ 32X:	Focus

            [FieldOffset(12)]
            public int iXPicture;               // Position X de l'image. Réservé à la fonctionnalité "Auto center".

            [FieldOffset(16)]
            public int iYPicture;               // Position Y de l'image. Réservé à la fonctionnalité "Auto center".

            /// <summary>
            /// 20 + 240 bytes gives a total of 260 bytes.
            /// </summary>
            [FieldOffset(20)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
            public uint[] uiUnused;

            public PVDLL_S_Commande(short no)
            {
                uiMode = 0;
                uiNumCam = 0;
                cPan = 0;
                cTilt = 0;
                cZoom = 0;
                cTrans = 0;
                iXPicture = 0;
                iYPicture = 0;
                uiUnused = new uint[60];
                Array.Clear(uiUnused, 0, uiUnused.Length);
            }
        };

        // Structure pour les alarmes reçu en callback (cf évenement PVDLL_ALARM)
        [StructLayout(LayoutKind.Explicit)]
        public struct PVDLL_S_Alarm
        {
            [FieldOffset(0)]
            public uint uiType;                 // Type d'alarme (0 = Video, 1 = Geoloc)

            /// <summary>
            /// This field is read as an alarm number or a camera number depending on uiType.
            /// </summary>
            [FieldOffset(4)]
            public uint uiNumAlarme;            // Numéro de l'alarme (0 = 1) ou bien numéro de la caméra

            [FieldOffset(8)]
            public uint uiPort;                 // Le port TCP ou UDP de la source

            /// <summary>
            /// The address is text in an sbyte buffer. Read it up to the first zero byte.
            /// </summary>
            [FieldOffset(12)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public sbyte[] cAdresseIP;          // L'adresse IP sous forme de chaine de caractères

            [FieldOffset(76)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 61)]
            public uint[] uiUnused;

            public PVDLL_S_Alarm(short no)
            {
                uiType = 0;
                uiNumAlarme = 0;
                uiPort = 0;
                cAdresseIP = new sbyte[64];
                Array.Clear(cAdresseIP, 0, cAdresseIP.Length);
                uiUnused = new uint[61];
                Array.Clear(uiUnused, 0, uiUnused.Length);
            }
        };

        // Structure pour audio
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct PVDLL_S_Audio
        {
            [FieldOffset(0)]
            public uint uiStatus;               // Etat de l'image

            [FieldOffset(4)]
            public uint uiCompression;          // Type de compression du son

            [FieldOffset(8)]
            public uint uiNumIO;                // Numéro de l'IO (ou caméra)

            [FieldOffset(12)]
            public ushort wType;                // Type de sons (0= aucun, 1 = Entrée audio, 2 = Sortie audio)

            [FieldOffset(14)]
            public ushort wChannels;            // Nombre de canaux

            [FieldOffset(16)]
            public ushort wSamplePerSec;        // Nombre d'échantillons par seconde

            /// <summary>
            /// The four ushort fields are packed at 12, 14, 16 and 18, so the format description
            /// takes 8 bytes starting at offset 12.
            /// </summary>
            [FieldOffset(18)]
            public ushort wBitsPerSample;       // Taille d'un échantillon en bits

            [FieldOffset(20)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 26)]
            public uint[] uiUnused;

            /// <summary>
            /// uiLen is a size in the stream's own compression, not a duration.
            /// </summary>
            [FieldOffset(124)]
            public uint uiLen;                  // Longueur du son (le son pouvant avoir une compression différente, ceci n'est pas la longueur du son en milisecondes)

            /// <summary>
            /// The samples belong to the native library. Copy them before the next call.
            /// </summary>
            [FieldOffset(128)]
            public short* pData;                // Données du son

            /// <summary>
            /// The short parameter is not read. It exists only so the arrays get allocated.
            /// </summary>
            public PVDLL_S_Audio(short no)
            {
                uiStatus = 0;
                uiCompression = 0;
                uiNumIO = 0;
                wType = 0;
                wChannels = 0;
                wSamplePerSec = 0;
                wBitsPerSample = 0;
                uiUnused = new uint[61];
                Array.Clear(uiUnused, 0, uiUnused.Length);

                uiLen = 0;
                pData = null;
            }
        };

        // Structure pour le téléchargement vidéo
        [StructLayout(LayoutKind.Explicit)]
        public struct PVDLL_S_Archives
        {
            // Paramètres que l'on peut modifier pour chaque archive
            [FieldOffset(0)]
            public uint uiID;                   // Numéro unique non modifiable pour cette archive sur tous les systèmes

            [FieldOffset(4)]
            public uint uiState;                // Etat de l'archive (cf type s_telechargement)

            [FieldOffset(8)]
            public uint uiError;                // Erreur sur téléchargement vidéo (cf type s_telechargement)

            [FieldOffset(12)]
            public uint uiCamera;               // Numéro de la caméra de référence

            [FieldOffset(16)]
            public uint uiFormat;               // Format vidéo de l'archive

            [FieldOffset(20)]
            public uint uiRequestType;          // Type de requete pour l'archive (0 = Téléchargement simple)

            [FieldOffset(24)]
            public uint uiDeleteAfterDownload;  // Effacer du serveur l'archive après téléchargement (Commande PVDLL_GetStatusDownload pour savoir qu'elle est finie)

            [FieldOffset(28)]
            public uint uiDelay;                // Delais avant prise en compte de l'ordre de téléchargement pour laisser le temps d'envoyer tous les paramètres de téléchargements

            /// <summary>
            /// This is a fixed 256-byte buffer. uiLengthArchivesPath gives the byte count actually
            /// used, so the text need not end with a zero.
            /// </summary>
            [FieldOffset(32)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public sbyte[] cArchivesPath;       // Chemin d'accès de l'archive sur le serveur 

            [FieldOffset(288)]
            public uint uiLengthArchivesPath;   // Longueur du chemin d'accès de l'archive sur le serveur en octets

            [FieldOffset(292)]
            public uint uiYearStart;            // Date de création de l'archive (debut)

            /// <summary>
            /// The date bytes are packed at 296 to 299, so uiSecondStart can start at 300. The same
            /// byte packing repeats for the end, delay, last-request and first-request dates.
            /// </summary>
            [FieldOffset(296)]
            public byte byMonthStart;           // Date de création de l'archive (debut)

            [FieldOffset(297)]
            public byte byDayStart;             // Date de création de l'archive (debut)

            [FieldOffset(298)]
            public byte byHourStart;            // Date de création de l'archive (debut)

            [FieldOffset(299)]
            public byte byMinuteStart;          // Date de création de l'archive (debut)

            [FieldOffset(300)]
            public uint uiSecondStart;          // Date de création de l'archive (debut)

            [FieldOffset(304)]
            public uint uiYearEnd;              // Date de création de l'archive (fin)

            [FieldOffset(308)]
            public byte byMonthEnd;             // Date de création de l'archive (fin)

            [FieldOffset(309)]
            public byte byDayEnd;               // Date de création de l'archive (fin)

            [FieldOffset(310)]
            public byte byHourEnd;              // Date de création de l'archive (fin)

            [FieldOffset(311)]
            public byte byMinuteEnd;            // Date de création de l'archive (fin)

            [FieldOffset(312)]
            public uint uiSecondEnd;            // Date de création de l'archive (fin)

            /// <summary>
            /// The delay date matters only when uiRequestType is not 0.
            /// </summary>
            [FieldOffset(316)]
            public uint uiYearDelay;            // Date pour le téléchargement différé (ignorée si uiRequestType = 0)

            [FieldOffset(320)]
            public byte byMonthDelay;           // Date pour le téléchargement différé (ignorée si uiRequestType = 0)

            [FieldOffset(321)]
            public byte byDayDelay;             // Date pour le téléchargement différé (ignorée si uiRequestType = 0)

            [FieldOffset(322)]
            public byte byHourDelay;            // Date pour le téléchargement différé (ignorée si uiRequestType = 0)

            [FieldOffset(323)]
            public byte byMinuteDelay;          // Date pour le téléchargement différé (ignorée si uiRequestType = 0)

            [FieldOffset(324)]
            public uint uiSecondDelay;          // Date pour le téléchargement différé (ignorée si uiRequestType = 0)

            // Paramètres de status des archives sur le serveur qui ne sont pas modifiable
            [FieldOffset(328)]
            public uint uiYearLastRequest;      // Date de dernière demande

            [FieldOffset(332)]
            public byte byMonthLastRequest;     // Date de dernière demande

            [FieldOffset(333)]
            public byte byDayLastRequest;       // Date de dernière demande

            [FieldOffset(334)]
            public byte byHourLastRequest;      // Date de dernière demande

            [FieldOffset(335)]
            public byte byMinuteLastRequest;    // Date de dernière demande

            [FieldOffset(336)]
            public uint uiSecondLastRequest;    // Date de dernière demande

            [FieldOffset(340)]
            public uint uiYearFirstRequest;     // Date de première demande

            [FieldOffset(344)]
            public byte byMonthFirstRequest;    // Date de première demande

            [FieldOffset(345)]
            public byte byDayFirstRequest;      // Date de première demande

            [FieldOffset(346)]
            public byte byHourFirstRequest;     // Date de première demande

            [FieldOffset(347)]
            public byte byMinuteFirstRequest;   // Date de première demande

            [FieldOffset(348)]
            public uint uiSecondFirstRequest;   // Date de première demande

            /// <summary>
            /// 352 + 256 bytes gives 608, where uiLengthArchivesNameOnDP sits.
            /// </summary>
            [FieldOffset(352)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public sbyte[] cArchivesNameOnDP;   // Nom de l'archive sur le client (Chemin d'accès)

            [FieldOffset(608)]
            public uint uiLengthArchivesNameOnDP;   // Longueur du Nom de l'archive sur le client en octets (Chemin d'accès)

            [FieldOffset(612)]
            public uint uiDownloadingInformation;   // Information sur l'avancement du téléchargement

            /// <summary>
            /// The 18 unused uints (72 bytes) from 616 bring the total to 688 bytes.
            /// </summary>
            [FieldOffset(616)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
            public uint[] uiUnused;

            /// <summary>
            /// The short parameter is not read. It allocates cArchivesPath and cArchivesNameOnDP at
            /// 256 bytes each.
            /// </summary>
            public PVDLL_S_Archives(short no)
            {
                uiID = 0;
                uiState = 0;
                uiError = 0;
                uiCamera = 0;
                uiFormat = 0;
                uiRequestType = 0;
                uiDeleteAfterDownload = 0;
                uiDelay = 0;
                cArchivesPath = new sbyte[256];
                Array.Clear(cArchivesPath, 0, cArchivesPath.Length);
                uiLengthArchivesPath = 0;
                uiYearStart = 0;
                byMonthStart = 0;
                byDayStart = 0;
                byHourStart = 0;
                byMinuteStart = 0;
                uiSecondStart = 0;
                uiYearEnd = 0;
                byMonthEnd = 0;
                byDayEnd = 0;
                byHourEnd = 0;
                byMinuteEnd = 0;
                uiSecondEnd = 0;
                uiYearDelay = 0;
                byMonthDelay = 0;
                byDayDelay = 0;
                byHourDelay = 0;
                byMinuteDelay = 0;
                uiSecondDelay = 0;
                uiYearLastRequest = 0;
                byMonthLastRequest = 0;
                byDayLastRequest = 0;
                byHourLastRequest = 0;
                byMinuteLastRequest = 0;
                uiSecondLastRequest = 0;
                uiYearFirstRequest = 0;
                byMonthFirstRequest = 0;
                byDayFirstRequest = 0;
                byHourFirstRequest = 0;
                byMinuteFirstRequest = 0;
                uiSecondFirstRequest = 0;
                cArchivesNameOnDP = new sbyte[256];
                Array.Clear(cArchivesNameOnDP, 0, cArchivesNameOnDP.Length);
                uiLengthArchivesNameOnDP = 0;
                uiDownloadingInformation = 0;
                uiUnused = new uint[19];
                Array.Clear(uiUnused, 0, uiUnused.Length);
            }
        };

        // Structure pour les informations sur les plaques d'immatriculation
        [StructLayout(LayoutKind.Explicit)]
        public unsafe struct PVDLL_S_Plate
        {
            [FieldOffset(0)]
            public uint uiCamera;               // Le numéro de la caméra (0 = 1)

            [FieldOffset(4)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public sbyte[] cPlateName;          // Le nom de la plaque

            [FieldOffset(36)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public sbyte[] cPlateListe;         // Le nom de la liste

            [FieldOffset(68)]
            public uint uiYearDetection;        // Date de détection

            [FieldOffset(72)]
            public byte byMonthDetection;       // Date de détection

            [FieldOffset(73)]
            public byte byDayDetection;         // Date de détection

            [FieldOffset(74)]
            public byte byHourDetection;        // Date de détection

            [FieldOffset(75)]
            public byte byMinuteDetection;      // Date de détection

            [FieldOffset(76)]
            public uint uiSecondDetection;      // Date de détection

            [FieldOffset(80)]
            public uint uiMillisecondDetection; // Date de détection

            /// <summary>
            /// The scale runs from 0 to 100, and the field is signed.
            /// </summary>
            [FieldOffset(84)]
            public int iReliability;            // Une estimation de la fiabilité de la reconnaissance de la plaque par la remote ALARMS 420 (0 : faible Fiabilité... 100 : forte Fiabilité)

            [FieldOffset(88)]
            public uint uiDataLength;           // La taille de l’image JPEG

            /// <summary>
            /// The JPEG bytes are owned by the native library and are uiDataLength long. Copy them
            /// before keeping the image.
            /// </summary>
            [FieldOffset(92)]
            public byte* pData;                 // Un pointeur sur une image de la plaque au format JPEG

            /// <summary>
            /// The short parameter is not read. It allocates both 32-byte name buffers.
            /// </summary>
            public PVDLL_S_Plate(short no)
            {
                uiCamera = 0;
                cPlateName = new sbyte[32];
                Array.Clear(cPlateName, 0, cPlateName.Length);
                cPlateListe = new sbyte[32];
                Array.Clear(cPlateListe, 0, cPlateListe.Length);
                uiYearDetection = 0;
                byMonthDetection = 0;
                byDayDetection = 0;
                byHourDetection = 0;
                byMinuteDetection = 0;
                uiSecondDetection = 0;
                uiMillisecondDetection = 0;
                iReliability = 0;
                uiDataLength = 0;
                pData = null;
            }
        };
        #endregion
        #region Delegates
        // Callback image
        public delegate bool CallbackPicture(uint uiServerID, uint uiMode, PVDLL_S_Picture PVDLL_Picture);
        #endregion
        #region DLL Board Exports

        #region Init
        /// <summary>
        /// Every later call needs the uiID_Application returned here. cMessage_Out must point to at
        /// least uiLengthMessage bytes that the caller allocates and keeps until the call returns.
        /// hProcessApplication is marshalled as 6 pointers.
        /// </summary>
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_Init(
            int hApplication,                   // Handle of the V7 window application
            out uint uiID_Application,          // ID of source application
            uint uiLicense_Application,         // Not utilized
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 6)]
            IntPtr[] hProcessApplication,       // Pointer on I/O for legacy (alarms and video displays)
            uint uiLog_Level,                   // Not utilized
            string cLog_Path,                   // Path of log file
            string cMessage_In,                 // Entry message separate by caractere : (return source description :)
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage,               // Length cMessage_Out
            bool bAlarmListen);                 // If it is possible to receive alarms for this source

        // Close the DPNet session between source application and Prynvision
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_Free(
            uint ID_Application,                // ID of source application	
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out			
        #endregion

        #region Connection
        // Connection to one Prynvision DP-NET Server 
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_Connect(
            uint uiID_Application,              // ID of source application
            out uint uiID_StockerConnection,    // ID of connection to Prynvison with stocker
            PVDLL_S_Connect PVDLL_S_Connection, // Connection parameters
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 9)]
            IntPtr[] hProcessPicture,           // Pointer on I/O for receiving image return
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out

        // Disconnection from one Prynvision DP-NET Server
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_Disconnect(
            uint uiID_Application,              // ID of source application
            uint uiID_StockerConnection,        // ID of connection to Prynvison with stocker
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out

        /// <summary>
        /// Data must point to unmanaged memory holding the structure that matches Command, for
        /// example PVDLL_S_Replay for the replay codes or PVDLL_S_Commande for the camera-control
        /// codes. uiDataLength gives its size in bytes, e.g. 304 for PVDLL_S_Replay and 260 for
        /// PVDLL_S_Commande. The command is sent as a 32-bit unsigned value.
        /// </summary>
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_Request(
            uint uiID_Application,              // ID of source application
            uint uiID_StockerConnection,        // ID of connection to Prynvison with stocker
            [MarshalAs(UnmanagedType.U4)]
            CommandesTypes Command,             // Command requested
            IntPtr Data,                        // Parameters of the request
            uint uiDataLength,                  // Length of the element sent via data
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out
        #endregion

        #region Acquisition
        // Demand an image
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_Picture(
            uint uiID_Application,              // ID of source application
            uint uiID_StockerConnection,        // ID of connection to Prynvison with stocker
            ref PVDLL_S_Picture
            PVDLL_Picture);                     // Request parameters
        #endregion

        #region Parametres
        // Get the parameters of the connection
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_GetParameters(
            uint uiID_Application,              // ID of source application
            uint uiID_StockerConnection,        // ID of connection to Prynvison with stocker
            ref PVDLL_S_System_Parameters       // Parameters given by Prynvision
            PVDLL_System_Parameters,
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out

        // Get the status of the connection
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_GetStatus(
            uint uiID_Application,              // ID of source application
            uint uiID_StockerConnection,        // ID of connection to Prynvison with stocker
            ref PVDLL_S_System_Status           // Parameters given by Prynvision
            PVDLL_System_Status,
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out
        #endregion

        #region Messages
        // My messages for the connection
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_GetMessage(
            uint uiID_Application,              // ID of source application
            uint uiID_StockerConnection,        // ID of connection to Prynvison with stocker
            out uint uiID_Message,              // Returning message ID of type MessagesTypes
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out	
        #endregion

        #region Alarmes
        // Get an alarm 
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_GetAlarm(
            uint uiID_Application,              // ID of source application
            ref PVDLL_S_Alarm PVDLL_Alarm,      // Parameters of the alarm
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out	
        #endregion

        #region Archives
        // Get a list of the archives
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_GetArchives(
            uint uiID_Application,              // ID IO of the application on the client
            uint uiServerID,                    // ID IO of the connection on the server
            ref PVDLL_S_Archives PVDLL_Archives,// Information given on the archive
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out

        // Get information on the status of the archive.
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_GetStatusDownload(
            uint uiID_Application,              // ID IO of the application on the client
            ref PVDLL_S_Archives PVDLL_Archives,// Information given on the archive
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out

        // Remote archive list per/server
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_GetRemoteArchivesList(
            uint uiID_Application,              // ID IO of the application on the client
            uint uiServerID,                    // ID IO of the connection on the server
            IntPtr cListArchives,               // Informations given on the archives list
            ref uint uiLengthListArchives,      // Lenght of the archives list in bytes 
            ref uint uiErrorRemoteDelete,       // Information on remote archive delete errors
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out
        #endregion

        #region Audio
        // Sound acquisition
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_GetAudio(
            uint uiID_Application,              // ID of source application
            uint uiServerID,                    // ID of connection to the server
            ref PVDLL_S_Audio PVDLL_Audio,      // Sound parameters
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out
        #endregion
        // Init extended for Multi Com Server/Video
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_Init2(
            int hApplication,                   // Handle of the V7 window application
            out uint uiID_Application,          // ID of source application
            uint uiLicense_Application,         // NOT UTILIZED
            [MarshalAs(UnmanagedType.LPArray, SizeConst = 6)]
            IntPtr[] hProcessApplication,       // Pointer on I/O for legacy (alarms and video displays)
            uint uiNbHandles,                   // Total number of process imput/output with addresses in hProcessApplication (Maximum : 6)
            uint uiLog_Level,                   // Log level or distance between maxi network speed and measured actual speed (unit : 10000 bits/s)
            string cLog_Path,                   // Path of log file
            string cMessage_In,                 // Entry message separate by caractere : (return source description :)
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if
            uint uiLengthMessage,               // Length cMessage_Out
            bool bAlarmListen,                  // If it is possible to receive alarms for thi source 
            uint uiNbServersConnections,        // Maximum number of servers connection (config : PV_MAX_COM_SERVER_CONNECTIONS)
            uint uiNbVideosConnections);        // Maximum number of videos connection (config : VIDEO_MAX_COM_VIDEO_CONNECTIONS)

        // Remote plate list
        [DllImport("Prynvision.dll")]
        public static extern bool PVDLL_GetPlates(
            uint uiID_Application,              // ID of the client application (source application)
            uint uiServerID,                    // ID of the connection on the server
            [Out] PVDLL_S_Plate[] PVDLL_Plates, // List of the plates detected 
            ref uint uiNbPlates,                // Number of the plates detected
            IntPtr cMessage_Out,                // Error message in UTF-8 if > 2 or descrition message if 1
            uint uiLengthMessage);              // Length cMessage_Out

        /// <summary>
        /// Register a delegate that stays referenced for as long as it is registered. The picture
        /// it receives is passed by value, so its pData points into native memory that is valid
        /// only during the callback.
        /// </summary>
        [DllImport("Prynvision.dll")]
        public static extern void PVDLL_SetCallbackPicture(CallbackPicture cbPicture);

        #endregion
    }
}
