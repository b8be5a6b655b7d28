namespace Lantedor.Archiver
{
    //===========================================================================
    /// <summary>
    /// An enum is type defining the different group of Omnistatus.
    /// </summary>
    public enum OmnistatusType
    {
        /// <summary>
        /// The order sets the underlying value, starting at 0. New types must be added at the end
        /// so the values of existing types do not change.
        /// </summary>
        STATUSTYPE_OMNISTATUS,                          ///< OmniStatus
        STATUSTYPE_SCHEDULECONFLICTSTATUS,              ///< ScheduleConflictStatus
        STATUSTYPE_EXPORTSEQUENCESTATUS,                ///< ExportSequenceStatus
        STATUSTYPE_DIRECTORY_DEVICEID_CONFLICT,           ///< DirectoryIdConflictStatus
        STATUSTYPE_LICENSE_ERROR,                       ///< LicenseErrorStatus
        STATUSTYPE_COVERAGECONFLICTSTATUS,
        STATUSTYPE_COVERAGELISTCONFLICTSTATUS,
        STATUSTYPE_OMNISTATUS_EX,
        STATUSTYPE_HTTPSTATUS,                          ///< HttpStatus
        STATUSTYPE_ADDUNIT_STATUS,                      ///< DiamondStatus removed in 6.0 with unification of the directory
        STATUSTYPE_METADATAENGINE_ERROR,                ///< MetadataEngineErrorStatus
        STATUSTYPE_COVERAGEDISALLOWEDSTATUS,
        STATUSTYPE_DELETEFILESTATUS,
        STATUSTYPE_FEDERATIONSTATUS,                    ///< FederationStatus
        STATUSTYPE_OVREADYREPLYSTATUS,                  ///< OVReadyReplyStatus
        STATUSTYPE_COPYCONFIGSTATUS,                    ///< CopyConfigStatus
        STATUSTYPE_PLAYBACKSEQUENCESTATUS
    }

    //===========================================================================
    /// <summary>
    /// Status codes used in a Omnistatus.
    /// Note that the value is preserved when the code are sent in a struct Omnistatus.
    /// 
    /// Again, PLEASE DO NOT CHANGE THE VALUE of a particular status after they have been released.
    /// </summary>
    public enum OmnistatusCode
    {
        /// <summary>
        /// Codes are grouped into ranges, and each range ends with a *_LASTERROR marker: license
        /// 0x200 to 0x24F, archiver 0x250 to 0x2FF, internet 0x300 to 0x3FF, user 0x400 to 0x4FF,
        /// directory 0x500 to 0xFFF, archive player 0x1000 to 0x10FF, federation 0x1100 to 0x112F,
        /// metadata engine 0x1130 to 0x122F. A code's category can be tested with a range check,
        /// for example 0x205 falls between LICENSE_ERROR and LICENSE_LASTERROR.
        /// </summary>
        OMNISTATUS_SUCCESS = 0x00000000,           ///< This value is returned when there are no errors
        /// <summary>
        /// Generic failure code. The specific codes below are preferred wherever one applies.
        /// </summary>
        OMNISTATUS_FAILED = 0x00000001,              ///< default error returned when something fails (eg. a database query, a Dll Invocation etc...)

        /// <summary>
        /// Codes from 0x02 to 0x1A are general connection, entity and user errors. They sit below
        /// the first range start at 0x200.
        /// </summary>
        TESTCONNECTION = 0x00000002,               ///< The device cannot be reach or the driver is invalid.
        BADPASSWORD = 0x00000003,                  ///< The information supplied may not correspond to the device. Typically it is username / password ( bad ) 
        USER_ACCESSDENIED = 0x00000004,            ///< The user does not have the right to perform this operation
        INVALIDENTITY = 0x00000005,                ///< Cannot perform this operation on this type of entity (eg. cannot perform Get VendorVersion on a folder)
        INTERFACE_NOTSUPPORTED = 0x00000006,       ///< the device of the "Client" does not support this type of operation. 
        PING_FAILED = 0x00000007,                  ///< the system could not establish a TCP/IP connection. ( cannot reach the device or service)
        DCOMFUNCALL_FAILED = 0x00000008,           ///< Dcom call failed
        DCOMCREATEINSTANCE_FAILED = 0x00000009,    ///< Dcom creation instance failed
        DELETE_CHILDENTITY = 0x0000000A,           ///< The selected entity cannot be deleted because it has child entities. Please delete the child entities first
        INCOMPATIBLE_CONNECTION = 0x0000000B,      ///< Invalid connection (for example unit on archiver- Not allowed or decoder on virtual matrix - allowed)
        UNKNOWN_ENCODER = 0x0000000C,              ///< The main protocol could not identify the unit.
        UNKNOWN_DECODER = 0x0000000D,              ///< Unrecognized Decoder
        INVALIDENTITYNAME = 0x0000000E,            ///< Cannot create an entity with this name because it is invalid
        TIMEOUT_EXPIRED = 0x0000000F,              ///< When time out occur on Tcp or Udp connection.
        DECODER_DISCONNECTED = 0x00000010,         ///< Indicate that the decoder was disconnected (license). 
        USER_ACCESSDENIED_NOCOVERAGE = 0x00000011, ///< Access denied due to resource protection
        DIRECTORY_DATABASE_LOST = 0x00000012,      ///< Directory lost of communication with the database server
        ACTIVEDIRECTORY_BAD_CREDENTIAL = 0x00000013 ,      ///< Bad credential used when connecting to a domain controller.
        ACTIVEDIRECTORY_UNAVAILABLE  = 0x00000014,      ///< If the server has been promoted as active directory service and a client tries to start a session while the service is booting.
        USER_ACCESSDENIED_USERINACTIVE = 0x00000015, ///< User is inactive.
        USER_ACCESSDENIED_NEEDSUPERVISION = 0x00000016, ///< User needs to change a supervised action 
        USER_PASSWORD_EXPIRING = 0x00000017, ///< User password is expiring, the use need ro renew his password for a next logon.
        USER_ACCESSDENIED_PASSWORD_EXPIRED = 0x00000018, ///< User password is expired, the use need ro renew his password for a next logon.
        USER_PASSWORD_CHANGE_FAILED_REUSE  = 0x00000019, ///< User password cannot be reset to his old password.
        USER_ACCESSDENIED_MAXCONNECTIONREACHED  = 0x0000001A, ///< User cannot connect, maximum connection is reached.

        /// <summary>
        /// Base of the license range. New license codes must stay below LICENSE_LASTERROR at 0x24F,
        /// which leaves 0x24D through 0x24E free.
        /// </summary>
        LICENSE_ERROR = 0x00000200,                ///< Unknown license error
        LICENSE_EXPIRED = 0x00000201,              ///< License has expired
        LICENSE_INVALIDCPU = 0x00000202,           ///< License is not compatible with host CPU
        LICENSE_INTEGRITY = 0x00000203,            ///< License has invalid integrity code
        LICENSE_WRONGFORMAT = 0x00000204,          ///< License has invalid format
        LICENSE_OVERLOAD = 0x00000205,             ///< License overload. ( Temporary License has expired )
        LICENSE_EXPIRING = 0x00000206,             ///< License will expire soon
        LICENSE_NOTSTARTED = 0x00000207,           ///< License is not started yet
        LICENSE_MAP_NOT_SUPPORTED = 0x00000208,    ///< Operation cannot be done because Map is not supported by the license.
        LICENSE_SDK_NOT_SUPPORTED = 0x00000209,    ///< Operation cannot be done because SDK is not supported by the license.
        LICENSE_AUDIO_NOT_SUPPORTED = 0x0000020a,  ///< Operation cannot be done because Audio is not supported by the license.
        LICENSE_VIRTUAL_MATRIX_NOT_SUPPORTED = 0x0000020b,///< Operation cannot be done because Virtual Matrix is not supported by the license.
        LICENSE_TAPE_BACKUP_NOT_SUPPORTED = 0x0000020c,///< Operation cannot be done because Tape Backup is not supported by the license.
        LICENSE_INTERNET_REDIRECTION_NOT_SUPPORTED = 0x0000020d,///< Operation cannot be done because Internet Redirection is not supported by the license.
        LICENSE_INSTANTREPLAY_NOT_SUPPORTED = 0x0000020e,///< Operation cannot be done because Instant Replay is not supported by the license.
        LICENSE_MACRO_NOT_SUPPORTED = 0x0000020f,  ///< Operation cannot be done because Macro is not supported by the license.
        LICENSE_VRUPLAYBACKENC_NOT_SUPPORTED = 0x00000210,///< Operation cannot be done because VRU playback encryption is not supported by the license.
        LICENSE_SEQUENCE_NOT_SUPPORTED = 0x00000211, ///< Operation cannot be done because Sequence is not supported by the license.
        LICENSE_NUMBER_CLIENT_OVERLOADED = 0x00000212,///< Ignored.
        LICENSE_NUMBER_CECLIENT_OVERLOADED = 0x00000213,///< Operation cannot be done because the maximum number of clients (Control Center) has been reach in the license.
        LICENSE_NUMBER_SDKCLIENT_OVERLOADED = 0x00000214,///< Operation cannot be done because the maximum number of clients (SDK) has been reach in the license.
        LICENSE_NUMBER_IVS_OVERLOADED = 0x00000215,///< Operation cannot be done because the maximum number of clients (IVS) has been reach in the license.
        LICENSE_NUMBER_MATRIX_OVERLOADED = 0x00000216,///< Operation cannot be done because the maximum number of clients (Matrix) has been reach in the license.
        LICENSE_NUMBER_KEYBOARD_OVERLOADED = 0x00000217,///< Operation cannot be done because the maximum number of clients (Keyboard) has been reach in the license.
        LICENSE_NUMBER_VSIPARCHIVER_OVERLOADED = 0x00000218,///< Operation cannot be done because the maximum number of clients (VsipArchiver) has been reach in the license.
        LICENSE_NUMBER_VSIPUNIT_OVERLOADED = 0x00000219,///< Operation cannot be done because the maximum number of clients (VsipUnit) has been reach in the license.
        LICENSE_NUMBER_FAILOVER_OVERLOADED = 0x0000021A,///< Operation cannot be done because the maximum number of failover archiver has been reach in the license.
        LICENSE_NUMBER_UNITONARCHIVER_OVERLOADED = 0x0000021B,///< Operation cannot be done because the maximum number of unit on archiver has been reach in the license.
        LICENSE_WEBCLIENT_NOT_SUPPORTED = 0x0000021C, ///< Operation cannot be done because web client is not supported by the license.
        LICENSE_NUMBER_HWMATRIX_OVERLOADED = 0x0000021D,///< Operation cannot be done because the maximum number of HW matrices has been reach in the license.
        LICENSE_NUMBER_SDKVIDEOSTREAM_OVERLOADED = 0x0000021E,///< Operation cannot be done because the maximum number of SDK video stream has been reach in the license.
        LICENSE_NUMBER_RESTOREARCHIVER_OVERLOADED = 0x0000021F,///< Operation cannot be done because the maximum number of archiver to backup doesn't supported the nubmer of restore archiver in the license.
        LICENSE_NUMBER_REMOTESITEARCHIVER_OVERLOADED = 0x00000220,///< Operation cannot be done because the maximum number of remote site archiver overload nubmer of remote site archiver in the license.
        LICENSE_NUMBER_MEDIAGATEWAY_OVERLOADED = 0x00000221,///< Operation cannot be done because the maximum number of media gateway overload nubmer of media gateway in the license.
        LICENSE_NUMBER_ACCESSCONTROL_OVERLOADED = 0x00000222,///< Operation cannot be done because the maximum number of access control units have been reached in the license.
        LICENSE_UNIT_VSIP_NOT_SUPPORTED = 0x00000223,            ///< Operation cannot be done because unit with VSIP driver is not supported by the license.
        LICENSE_UNIT_VCSMPEG4_NOT_SUPPORTED = 0x00000224,        ///< Operation cannot be done because unit with VCS MPEG4 driver is not supported by the license.
        LICENSE_UNIT_VCSMPEG2_NOT_SUPPORTED = 0x00000225,///< Operation cannot be done because unit with VCS MPEG2 driver is not supported by the license.
        LICENSE_UNIT_AXISMPEG4_NOT_SUPPORTED = 0x00000226,///< Operation cannot be done because unit with AXIS MPEG4 driver is not supported by the license.
        LICENSE_UNIT_AXISJPEG_NOT_SUPPORTED = 0x00000227,///< Operation cannot be done because unit with AXIS JPEG driver is not supported by the license.
        LICENSE_UNIT_GENERIC_NOT_SUPPORTED = 0x00000228,///< Operation cannot be done because unit with generic driver is not supported by the license.
        LICENSE_UNIT_GEMPEG4_NOT_SUPPORTED = 0x00000229,///< Operation cannot be done because unit with GE MPEG4 driver is not supported by the license.
        LICENSE_UNIT_SONY_MPEG4_NOT_SUPPORTED = 0x0000022A,///< Operation cannot be done because unit with SONY MPEG4 driver is not supported by the license.
        LICENSE_UNIT_SONY_JPEG_NOT_SUPPORTED = 0x0000022B,///< Operation cannot be done because unit with SONY JPEG driver is not supported by the license.
        LICENSE_UNIT_VIVOTEK_MPEG4_NOT_SUPPORTED = 0x0000022C,///< Operation cannot be done because unit with VIVOTEK MPEG4 driver is not supported by the license.
        LICENSE_UNIT_VIVOTEK_JPEG_NOT_SUPPORTED = 0x0000022D,///< Operation cannot be done because unit with VIVOTEK JPEG driver is not supported by the license.
        LICENSE_UNIT_GEDVMRE_NOT_SUPPORTED = 0x0000022E,///< Operation cannot be done because unit with GE DVMRE driver is not supported by the license.
        LICENSE_UNIT_GEJPEG2000_NOT_SUPPORTED = 0x0000022F,///< Operation cannot be done because unit withe GE JPEG 2000 driver is not supported by the license.
        LICENSE_NUMBER_GEDVMREINPUT_OVERLOADED = 0x00000230,///< Operation cannot be done because the maximum numuber of DVMRE input has been reach in the license.
        LICENSE_PLUGIN_NOT_SUPPORTED = 0x00000231,      ///< Operation cannot be done because the plugin is not supported by the license.
        LICENSE_NUMBER_PLUGIN_INSTANCE_OVERLOADED = 0x00000232,///< Operation cannot be done because the maximum number of plugin instances have been reached in the license.
        LICENSE_NUMBER_PLUGIN_ENTITY_OVERLOADED = 0x00000233,///< Operation cannot be done because the maximum number of entities per plugin instance has been reach in the license.
        LICENSE_NUMBER_FEDERATION_NOT_SUPPORTED = 0x00000234,///< Operation cannot be done because the federation feature is not supported by the license.
        LICENSE_NUMBER_FEDERATED_DIRECTORIES_OVERLOADED = 0x00000235,///< Operation cannot be done because the maximum number of federated directories have been reached in the license.
        LICENSE_NUMBER_FEDERATED_ENTITIES_OVERLOADED = 0x00000236,///< Operation cannot be done because the maximum number of federated entities have been reached in the license.
        LICENSE_NUMBER_METADATAENGINE_OVERLOADED = 0x00000237,///< Operation cannot be done because the maximum number of metadata engine has been reach in the license.
        LICENSE_NUMBER_DVRINPUTS_OVERLOADED = 0x00000238,///< Operation cannot be done because the maximum number of dvr inputs has been reach in the license.
        LICENSE_FAILOVER_VIRTUALMATRIX_NOT_SUPPORTED = 0x00000239,///< Operation cannot be done because a virtual matrix cannot be a failover.
        LICENSE_FAILOVER_METADATAENGINE_NOT_SUPPORTED = 0x0000023A,///< Operation cannot be done because a metadata engine cannot be a failover
        LICENSE_ACTIVEDIRECTORY_NOT_SUPPORTED = 0x0000023B,///< Operation cannot be done because active directory is not supported.
        LICENSE_FAILOVER_ARCHIVER_NOT_SUPPORTED = 0x0000023C,///< Operation cannot be done because archiver cannot be a failover
        LICENSE_LANGUAGE_NOT_SUPPORTED = 0x0000023D,///< Operation cannot be done because language is not supported by license. ( Wrong level license )
        LICENSE_UNIT_SIEMENS_MPEG2_NOT_SUPPORTED = 0x0000023E,//  License does not support the unit driver: SIEMENS MPEG2
        LICENSE_UNIT_SIEMENS_MPEG4_NOT_SUPPORTED = 0x0000023F,//  License does not support the unit driver: SIEMENS MPEG4
        LICENSE_UNIT_SIEMENS_MJPEG_NOT_SUPPORTED = 0x00000240,//  License does not support the unit driver: SIEMENS MJPEG
        LICENSE_UNIT_IPIXMJPEG_NOT_SUPPORTED     = 0x00000241,//  License does not support the unit driver: IPIX MJPEG
        LICENSE_UNIT_ACTIMPEG4_NOT_SUPPORTED     = 0x00000242,//  License does not support the unit driver: Activeeypro_Axis MPEG4
        LICENSE_UNIT_TOSHIBA_MJPEG_NOT_SUPPORTED = 0x00000243,//  License does not support the unit driver: TOSHIBA MJPEG
        LICENSE_NUMBER_LIVEVIEWERPLUGIN_OVERLOADED = 0x00000244,/// License does not support the amount live viewing plugin instance
        LICENSE_NUMBER_VIRTUALMATRIXPLUGIN_OVERLOADED = 0x00000245,/// License does not support the amount virtual matrix plugin instance
        LICENSE_NUMBER_METADATAPLUGIN_OVERLOADED      = 0x00000246,/// License does not support the amount metadata plugin instance
        LICENSE_UNIT_DRASANO_MPEG4_NOT_SUPPORTED = 0x00000247,///< License does not support the unit driver: DRASANO_MPEG4
        LICENSE_UNIT_ARECONT_MJPEG_NOT_SUPPORTED = 0x00000248,///< License does not support the unit driver: AREGOT_MPEG4
        LICENSE_UNIT_NOT_SUPPORTED = 0x00000249,///< License does not support the unit driver: generic
        LICENSE_NUMBER_REDUNDANT_ARCHIVES_OVERLOADED = 0x0000024A,///< License does not support redundant archiving (usage count exceeded)
        LICENSE_NUMBER_AUTOVULPRUNIT_OVERLOADED = 0x0000024B,///< License does not support auto vulpr unit (usage count exceeded)
        LICENSE_NUMBER_OVREADY_CAMERA_OVERLOADED = 0x0000024C,///< License does not support OVReady cameras count (usage count exceeded)
        /// <summary>
        /// Range end marker, not an error. 0x24F is one below ARCHIVER_ERROR at 0x250, so the
        /// license and archiver ranges are adjacent.
        /// </summary>
        LICENSE_LASTERROR = 0x24f,

        /// <summary>
        /// Base of the archiver range. New archiver codes must stay at or below 0x2FF.
        /// </summary>
        ARCHIVER_ERROR = 0x00000250,                ///< unknown archiver error
        ARCHIVER_DEVICE_NOARCHIVER = 0x00000251,    ///< cannot query a device that does not support archiving
        ARCHIVER_OPENSEQUENCE_NOVIDEO = 0x00000252, ///< There were no video found for this specific query
        ARCHIVER_SQLQUERY_FAILED = 0x00000253,      ///< executing an sql query failed
        ARCHIVER_TCPCONNECTION_FAILED = 0x00000254, ///< failed to connect to archiver database on TCP/IP
        ARCHIVER_FILENOTFOUND = 0x00000255,         ///< a requested file could not be located
        ARCHIVER_PARTIAL_EXPORT = 0x00000256,       ///< exported file will only be partially saved (sequences beginning or ending are cut off or missing)
        ARCHIVER_FILE_UNABLECREATE = 0x00000257,    ///< destination folder doesn't exist or user has insufficient permission to create a file there
        ARCHIVER_OPENSEQUENCE_NOVIDEOYET = 0x00000258,///< No video exported in the archiver for this particular video. Try again later
        ARCHIVER_NOTRANSFERVIDEO = 0x00000259,      ///< priority of the requested sequence is too low for the archiver to start transferring at the moment.
        ARCHIVER_HTTPCONNECTION_FAILED = 0x0000025A,///< archiver database connection failed (for instance when user disables httpcallbackonly etc
        ARCHIVER_WRITE_FAILED = 0x0000025B, ///< media file can't be Write on drive (disk full?).
        ARCHIVER_OPENSEQUENCE_MAXPLAYBACKSTREAMREACHED = 0x0000025C, ///< Maximum open playback stream was reached by archiver. 
        ARCHIVER_OPENSEQUENCE_LOSTCONNECTION = 0x0000025D, ///< Related to error ARCHIVER_OPENSEQUENCE_MAXPLAYBACKSTREAMREACHED, lost connection from archive client.
        ARCHIVER_OPENSEQUENCE_CONNECTIONREFUSED = 0x0000025E, ///< Connection between av archiver and a remote archiver is refused, because maxplaybackstreamed is reached on a remote archiver.
        ARCHIVER_PROTECTEDVIDEOTHRESHOLD_EXCEEDED = 0x0000025F, ///< Threshold of protected video for the recorder is reached.
        ARCHIVER_OPENSEQUENCE_MAXPLAYBACKDAYSREACHED = 0x00000260, ///<Maximum number of days reached for differents timezones than the recorder time zone.
        ARCHIVER_OVS_MVIDIP_FULL = 0x00000261,   ///< System Max Simultaneous configured Plays are opened by the present archiver.
        ARCHIVER_OVS_NO_MVIDIP = 0x00000262,   ///< There are no Maximum Simultaneous Playbacks configured in the Simtrans configuration file.
        ARCHIVER_DELETEVIDEOFILE_FAILED = 0x00000263, ///< Delete video file failure.
        /// <summary>
        /// Range end marker. It is one below INTERNET_ERROR at 0x300.
        /// </summary>
        ARCHIVER_LASTERROR = 0x2ff,


        /// <summary>
        /// Base of the internet range, which runs through INTERNET_LASTERROR at 0x3FF.
        /// </summary>
        INTERNET_ERROR = 0x00000300,                ///< unknown internet error
        INTERNET_CONNECTIONFAILED = 0x00000301,     ///< internet connection failed
        INTERNET_CONNECTIONLOST = 0x00000302,       ///< internet connection lost
        INTERNET_CONNECTIONREJECTED = 0x00000303,   ///< internet connection was rejected (not called back in time)
        INTERNET_LASTERROR = 0x3ff,


        /// <summary>
        /// Base of the user manager range, which runs through USER_LASTERROR at 0x4FF.
        /// </summary>
        USER_ERROR = 0x00000400,                    ///< unknown user manager error
        USER_CANCELED = 0x00000401,                 ///< operation was cancelled by the user
        USER_CANNOT_ADD_USERGROUP_MEMBER = 0x00000402, ///< A primary user group can not be added as member of another group
        USER_LASTERROR = 0x4ff,


        /// <summary>
        /// The directory range is much wider than the others, running from 0x500 through 0xFFF.
        /// </summary>
        DIRECTORY_ERROR = 0x00000500, ///< unknown directory error
        DIRECTORY_DEVICEID_CONFLICT = 0x00000501,    ///< Identifier conflict for archiver
        DIRECTORY_CONNECTION_REFUSED_LOCKED = 0x00000502,   ///< Connection refused because a macro is currently being executed
        DIRECTORY_DISCONNECTION_REFUSED_LOCKED = 0x00000503,///< Disconnection refused because a macro is currently being executed or a session have close abruptly and is still store in memory
        DIRECTORY_DEVICEID_OUT_OF_RANGE = 0x00000504, ///< Device id is out of range
        DIRECTORY_INVALIDEXTDECINMONGROUP = 0x00000505, ///< An external decoder contains outputs that are either not listed in the monitor groups where it is used, or do not match in monitor group order. Decoder can only be deleted once it's removed from all monitor groups.
        DIRECTORY_CANTDELETEALARMENTITY = 0x00000506,///< The specified entity is still referenced in alarms and cannot be deleted
        DIRECTORY_MULTICAST_ADDRESS_ALREADY_USED = 0x00000507,  /// MulticastAddress is already used on another video
        DIRECTORY_MULTICAST_ADDRESS_INVALID     = 0x00000508,  /// MulticastAddress set in the video is not in the allowed list of MulticastAddress on the media route
        DIRECTORY_TWILIGHT_COVERAGE_NOT_ALLOWED = 0x00000509,  /// the coverage is not a twilight coverage.
        DIRECTORY_COPYCONFIG_RESULT                  = 0x0000050A,  /// An error occurred during the copy of configuration
        /// <summary>
        /// Range end marker. It is one below ARCHIVEPLAYER_ERROR at 0x1000.
        /// </summary>
        DIRECTORY_LASTERROR = 0xfff,


        /// <summary>
        /// Base of the archive player range, which runs through ARCHIVEPLAYER_LASTERROR at 0x10FF.
        /// </summary>
        ARCHIVEPLAYER_ERROR = 0x00001000,            ///< Unknown Archive Player Error.
        ARCHIVEPLAYER_EMPTYFILE = 0x00001001,        ///< The requested archive file contains no images and is not accessible.
        ARCHIVEPLAYER_OPENSEQUENCE_NOVIDEO = 0x00001002,///< No data present for the period requested.
        ARCHIVEPLAYER_CANNOT_WRITEFILE = 0x00001003, ///< Cannot write the specified file to a folder on the disk.
        ARCHIVEPLAYER_CANNOT_PRINTIMAGE = 0x00001004,///< Cannot print the specified file.
        ARCHIVEPLAYER_CANNOT_GETIMAGE = 0x00001005,///< Cannot get the image at specified time. Return empty image.
        ARCHIVEPLAYER_LASTERROR = 0x10ff,


        /// <summary>
        /// Base of the federation range, which runs through FEDERATION_LASTERROR at 0x112F.
        /// </summary>
        FEDERATION_ERROR = 0x00001100, ///< Unknown Federation Error
        FEDERATION_INVALIDUSER = 0x00001101,///< Invalid user logon in federation
        FEDERATION_INVALIDSERVER = 0x00001102,///< Invalid URI.
        FEDERATION_FORWARD_STATUS = 0x00001103,///< Federation error occurring at enquiry by relation implying access rights.
        FEDERATION_TCPCONNECTION_FAILED_MAXREACHED = 0x00001104,  ///< Cannot Open TCP connection because maximum of connections were reached.
        /// <summary>
        /// Range end marker. It is one below METADATAENGINE_ERROR at 0x1130.
        /// </summary>
        FEDERATION_LASTERROR = 0x112f,


        /// <summary>
        /// Base of the metadata engine range, which runs through METADATAENGINE_LASTERROR at
        /// 0x122F.
        /// </summary>
        METADATAENGINE_ERROR = 0x00001130,           ///< Unknow Metadata engine error.
        METADATAENGINE_ERROR_CREATING_CUSTOM_EVENT = 0x00001131,///< Can't create custom event.
        METADATAENGINE_ERROR_INSERTING_DATA = 0x00001132,///< Can't insert data into the metadata engine database.
        METADATAENGINE_ERROR_QUERYING_DATA = 0x00001133,///<  Can't get the information from the metadata engine database.
        METADATAENGINE_ERROR_FREESTYLE = 0x00001134,///<  Custom freestyle query not supported
        /// <summary>
        /// Range end marker. It is one below OMNISTATUS_LAST at 0x1230.
        /// </summary>
        METADATAENGINE_LASTERROR = 0x122f, ///< Number of metadata result error.

        /// <summary>
        /// Sentinel just past the highest range. Any code at or above it is outside every defined
        /// range.
        /// </summary>
        OMNISTATUS_LAST = 0x1230,
    }
}
