// The ids of the workspace commands that 049's menus and pages run, written from their callers.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Commands
{
    /// <summary>The ids of the workspace's built-in commands (ICommandManager[id]).</summary>
    public static class WorkspaceCommands
    {
        /// <summary>Unlocks a door (047's door menu).</summary>
        public static readonly Guid UnlockDoor = new Guid("a1edbea7-2039-45f7-bfe4-28f87b3250a0");
        /// <summary>Overrides a door's unlock schedule (047's door menu).</summary>
        public static readonly Guid OverrideUnlockSchedule = new Guid("aded4d9b-1926-4bdc-9e06-46a668626eac");
        /// <summary>Adds the task to the user's favorites.</summary>
        public static readonly Guid AddTaskToFavorites = new Guid("911effe6-ed0a-495b-8c6a-75bd724d09d1");
        /// <summary>Removes the task from the user's favorites.</summary>
        public static readonly Guid RemoveTaskFromFavorites = new Guid("fcaf421d-b042-42fb-9629-67000a99e2a3");
        /// <summary>Renames the task.</summary>
        public static readonly Guid RenameTask = new Guid("fc8f7a2d-3489-4e35-be65-0db5d02ca555");
        /// <summary>Saves the task.</summary>
        public static readonly Guid SaveTask = new Guid("84a052d0-5074-437b-b309-46544e6ca064");
        /// <summary>Saves the task under another name.</summary>
        public static readonly Guid SaveTaskAs = new Guid("f27c256b-303c-4def-93d3-b227398c4d56");
        /// <summary>Reloads the task from its saved state.</summary>
        public static readonly Guid ReloadTask = new Guid("8d6c8b7a-7911-4791-9887-6f39fdd4928a");
        /// <summary>Sends the task to another user or monitor.</summary>
        public static readonly Guid SendTask = new Guid("21f8de31-cc93-4cc5-98cf-26a572bf4049");
        /// <summary>Closes the task.</summary>
        public static readonly Guid DeleteTask = new Guid("e9bf486c-6003-4d44-97a4-a5bda3fe3a2f");
        /// <summary>Closes every task.</summary>
        public static readonly Guid DeleteAllTasks = new Guid("d120f788-f7da-4630-94b3-9c84b66c0c33");
        /// <summary>Closes every task but the current one.</summary>
        public static readonly Guid DeleteAllOtherTasks = new Guid("c3eb5413-a079-4269-889b-e06129ff529d");
        /// <summary>Displays a content (an entity) in a tile.</summary>
        public static readonly Guid DisplayContent = new Guid("7ebedf8e-ffa9-4591-8b9c-833643873744");
        /// <summary>Locates an entity on the map.</summary>
        public static readonly Guid LocateMe = new Guid("8ff9e83f-2dd7-47b6-a4b7-826ff694dfb6");
        /// <summary>Shows the About page.</summary>
        public static readonly Guid DisplayAbout = new Guid("a5946400-619c-4cb4-be4b-d0b58703577e");
        /// <summary>Saves the changes of the configuration page.</summary>
        public static readonly Guid Commit = new Guid("69fadb72-7aa1-4ade-ba3f-17f9b15fe514");
        /// <summary>Cancels the changes of the configuration page.</summary>
        public static readonly Guid Rollback = new Guid("4495cfda-d26f-487d-ba7c-6efc7c4eed10");
        /// <summary>Shows the video preview of the displayed camera.</summary>
        public static readonly Guid ShowVideoPreview = new Guid("353d5b19-850f-4631-a9bc-8ccc10bbaf50");
        // The tile engine's commands (048's tiles and layouts handle them).
        public static readonly Guid ClearAllTiles = new Guid("90d05618-26b6-5c34-8597-917bd5240e49");
        /// <summary>
        /// Static readonly fields, not constants: each value is parsed by new Guid when the class
        /// is first used. So none can serve as a switch case label or an attribute argument, and a
        /// malformed literal would make every id here throw TypeInitializationException.
        /// ClearTile's id differs from ClearAllTiles's just above.
        /// </summary>
        public static readonly Guid ClearTile = new Guid("16f9ea27-310d-5f08-9f2e-44ec8ee35658");
        /// <summary>
        /// Forward and backward pattern cycling have separate ids, so the direction is chosen by
        /// which id is passed.
        /// </summary>
        public static readonly Guid CyclePatternNext = new Guid("8e5d1d7e-7a26-556b-9537-bb83cd9eeebd");
        public static readonly Guid CyclePatternPrevious = new Guid("a76ccb08-48df-54c8-bfc0-1a9d24fdd337");
        /// <summary>
        /// A command of its own, with an id distinct from Forward's in the video group.
        /// </summary>
        public static readonly Guid ForwardAll = new Guid("2f3344bd-0bb4-5b04-8bd4-f92d7446ef20");
        /// <summary>
        /// GotoNext and GotoPrev each come as a single-tile id and an All id: four values, none
        /// shared.
        /// </summary>
        public static readonly Guid GotoNextContentInCycle = new Guid("da172911-80c4-56bb-b8ec-8759288494ac");
        public static readonly Guid GotoNextContentInCycleAll = new Guid("22cd99b9-eb96-5f4b-aa70-d8fcf4fed34f");
        public static readonly Guid GotoPrevContentInCycle = new Guid("a19aa99e-d4e8-502a-b5d7-2067c9b61425");
        public static readonly Guid GotoPrevContentInCycleAll = new Guid("3dd5697f-1b9a-59ab-933c-0d3e67f3348d");
        /// <summary>
        /// Distinct from JumpBackward's id in the video group.
        /// </summary>
        public static readonly Guid JumpBackwardAll = new Guid("d95fd545-6d73-531e-a8cd-5e820494cc2f");
        /// <summary>
        /// Distinct from JumpForward's id in the video group.
        /// </summary>
        public static readonly Guid JumpForwardAll = new Guid("7ad9b455-524f-56b4-b76c-ad09ca10ae5e");
        /// <summary>
        /// Ids compare by value over all 16 bytes, so changing one hex digit names a different
        /// command.
        /// </summary>
        public static readonly Guid ModifyPattern = new Guid("b45afde5-3740-56bc-b76e-5b70959e802a");
        /// <summary>
        /// Back, forward and home navigation of a tile each has its own id.
        /// </summary>
        public static readonly Guid NavigateBackTile = new Guid("9766ad9c-703c-560a-bbe9-87ec1cba4a47");
        public static readonly Guid NavigateForwardTile = new Guid("ada1cf96-ea59-5a89-8695-176877aa7f42");
        public static readonly Guid NavigateHomeTile = new Guid("6968eed8-e376-5ba9-8eaa-f3934b670be4");
        /// <summary>
        /// Distinct from NextFrame's id in the video group.
        /// </summary>
        public static readonly Guid NextFrameAll = new Guid("31cafedb-cd30-56c3-b1fe-86a48aa64a2b");
        /// <summary>
        /// Distinct from PlayPause's id in the video group.
        /// </summary>
        public static readonly Guid PlayPauseAll = new Guid("67895815-9e89-5810-9bac-b362099ad10c");
        /// <summary>
        /// Distinct from PreviousFrame's id in the video group.
        /// </summary>
        public static readonly Guid PreviousFrameAll = new Guid("58dbf30a-b3db-5cf4-b807-be9061d03703");
        public static readonly Guid PuzzleMoi = new Guid("f2579455-0037-50c8-9745-267b11348274");
        /// <summary>
        /// RecordIncident and ReportIncident, two lines down, are separate ids.
        /// </summary>
        public static readonly Guid RecordIncident = new Guid("a1e4f1c5-a036-546c-80fc-2b3ff2e68ea0");
        /// <summary>
        /// Not the same id as ReloadTask in the first group.
        /// </summary>
        public static readonly Guid ReloadTile = new Guid("18301bc2-9ab4-505a-96a1-bf43390bc0e1");
        public static readonly Guid ReportIncident = new Guid("d33a5676-e64f-5648-8c3f-4a6e6028b1cc");
        /// <summary>
        /// Distinct from Rewind's id in the video group.
        /// </summary>
        public static readonly Guid RewindAll = new Guid("7d50efb0-513d-579e-a6d0-abfd6a8f3b9d");
        /// <summary>
        /// Distinct from SaveSnapshot's id in the video group.
        /// </summary>
        public static readonly Guid SaveSnapshotAll = new Guid("2f017efe-9712-50c6-9feb-1960d5c51db7");
        /// <summary>
        /// The four selection ids (next, previous, a tile, a tile pattern) are all separate values.
        /// </summary>
        public static readonly Guid SelectNextTile = new Guid("1859ab48-ad55-5847-8c3d-79b01b0c0915");
        public static readonly Guid SelectPreviousTile = new Guid("9c6198ff-a226-5531-aabb-911d99b0f149");
        public static readonly Guid SelectTile = new Guid("fe5b226e-f92d-53dc-847b-34705acef538");
        public static readonly Guid SelectTilePattern = new Guid("69e77e9a-45a9-5f2a-995e-55079905ce38");
        /// <summary>
        /// Distinct from SetPlaybackSpeed's id in the video group.
        /// </summary>
        public static readonly Guid SetPlaybackSpeedAll = new Guid("c6e4aa91-b2a2-51df-8daa-8b31b047a446");
        /// <summary>
        /// There are three pane arrangements with three ids, so changing the arrangement means
        /// passing a different id.
        /// </summary>
        public static readonly Guid ShowCanvasAndReportPane = new Guid("39f6cf0b-0f08-5e5c-9c1e-1a5e6edaea81");
        public static readonly Guid ShowOnlyCanvasPane = new Guid("0f474e67-e287-5e16-b377-6553d0f0f47c");
        public static readonly Guid ShowOnlyReportPane = new Guid("8b928952-e6d6-51ff-8650-888961a48726");
        /// <summary>
        /// StartTalkAll, StopTalkAll and ToggleTalkAll each differ from their single forms
        /// StartTalk, StopTalk and ToggleTalk in the video group.
        /// </summary>
        public static readonly Guid StartTalkAll = new Guid("7b304897-ebd5-5622-b981-5759a2223111");
        /// <summary>
        /// StopCycling and StopCyclingAll are two ids, next to ToggleStartStopCycling and its All
        /// form below.
        /// </summary>
        public static readonly Guid StopCycling = new Guid("da883671-5db9-5ea4-b407-85f764c14d69");
        public static readonly Guid StopCyclingAll = new Guid("7ed09e17-426a-5941-be55-142f09532a12");
        public static readonly Guid StopTalkAll = new Guid("a75e259a-2692-5398-b7c0-9110eae4848f");
        /// <summary>
        /// Distinct from SwitchLiveVideo's id; SwitchPlaybackVideo has no All id in this class.
        /// </summary>
        public static readonly Guid SwitchLiveVideoAll = new Guid("e3cc29b4-3ecc-5c7f-bfa0-287b78ca2856");
        public static readonly Guid SynchronizeVideo = new Guid("d7ebfd4a-cedc-5d8f-8397-809a6311450f");
        /// <summary>
        /// ToggleAlarmTracking and ToggleTracking, at the end of this group, are separate ids.
        /// </summary>
        public static readonly Guid ToggleAlarmTracking = new Guid("93b5b3c1-eb02-521c-ac47-3e523c23b4fc");
        /// <summary>
        /// ToggleExpandTile and ToggleFullscreenTile are two ids, so expanding a tile and making it
        /// full screen are looked up apart.
        /// </summary>
        public static readonly Guid ToggleExpandTile = new Guid("8cbe224b-4037-56cb-ad79-44a7506e9aeb");
        public static readonly Guid ToggleFullscreenTile = new Guid("34274cc6-dda7-5f27-8e19-e84bc2e77147");
        /// <summary>
        /// Distinct from ToggleListen's id in the video group.
        /// </summary>
        public static readonly Guid ToggleListenAll = new Guid("5b8c1b04-1716-5277-b994-190bba9fa353");
        public static readonly Guid TogglePack = new Guid("c09b883c-e696-5662-ae1c-3b44972e8503");
        public static readonly Guid TogglePropertiesPane = new Guid("b3481c4a-c77b-5621-be70-db9879c92b4c");
        /// <summary>
        /// Distinct from ToggleRecording's id, and from StartRecordingRecursive's and
        /// StopRecordingRecursive's.
        /// </summary>
        public static readonly Guid ToggleRecordingAll = new Guid("d1082b42-d2b6-54ce-ab8c-d0437186f18e");
        public static readonly Guid ToggleShowTilesOnly = new Guid("9f183c40-d7ae-53ae-9380-3b1bc5efdae1");
        /// <summary>
        /// Distinct from ToggleSlowMotion's id in the video group.
        /// </summary>
        public static readonly Guid ToggleSlowMotionAll = new Guid("a9e23b2e-7873-5cbe-940d-17d3dba319b4");
        /// <summary>
        /// The single-tile id; ToggleStartStopCyclingAll follows with its own value.
        /// </summary>
        public static readonly Guid ToggleStartStopCycling = new Guid("5590c628-57c9-5c3d-bb8b-fe5d771e7a9d");
        public static readonly Guid ToggleStartStopCyclingAll = new Guid("960b9425-6ee9-5de3-8aad-05b526c24660");
        /// <summary>
        /// This group holds only ToggleTailing; its All form, ToggleTailingAll, sits in the video
        /// group with a different id.
        /// </summary>
        public static readonly Guid ToggleTailing = new Guid("0531e585-1fd4-5f9c-b8be-4f900f839c17");
        public static readonly Guid ToggleTalkAll = new Guid("f43bdbe9-e282-5fab-a3ee-62ccc7c593eb");
        public static readonly Guid ToggleTracking = new Guid("8933b3ec-e2a5-5875-a3c3-9a1d62c43aba");
        /// <summary>The intrusion area commands (043): arm, disarm, trigger, silence and acknowledge an area, or every area of an area.</summary>
        public static readonly Guid IntrusionAreaAckAlarm = new Guid("39babfef-8894-5140-8eda-15e1185345cc");
        /// <summary>
        /// Plain Arm has no Recursive id here, unlike MasterArm and PerimeterArm.
        /// </summary>
        public static readonly Guid IntrusionAreaArm = new Guid("f133a867-b9ac-5092-a60d-e466787b06c9");
        /// <summary>
        /// Disarm and DisarmRecursive are separate ids, so the recursive form is picked by id, not
        /// by an argument.
        /// </summary>
        public static readonly Guid IntrusionAreaDisarm = new Guid("a3a8e38d-742a-5712-ae66-3a4c12db9f34");
        public static readonly Guid IntrusionAreaDisarmRecursive = new Guid("0aa1718d-d49f-56b1-9255-4efd5a8d1996");
        /// <summary>
        /// MasterArm and its Recursive form have two different ids.
        /// </summary>
        public static readonly Guid IntrusionAreaMasterArm = new Guid("eaeff242-916d-5371-ae4d-2edcca2fbe4e");
        public static readonly Guid IntrusionAreaMasterArmRecursive = new Guid("ee035395-3ced-5193-a3ec-379202a01b3e");
        /// <summary>
        /// PerimeterArm and its Recursive form have two different ids.
        /// </summary>
        public static readonly Guid IntrusionAreaPerimeterArm = new Guid("99988cb0-07ae-57a8-80f3-0aab0d57d236");
        public static readonly Guid IntrusionAreaPerimeterArmRecursive = new Guid("d16482ca-6651-5507-b0e7-60cc666cf942");
        /// <summary>
        /// SilenceAlarm, like AckAlarm, has no Recursive id in this class.
        /// </summary>
        public static readonly Guid IntrusionAreaSilenceAlarm = new Guid("bdd546a1-9865-56ed-9891-9411297cfe8b");
        /// <summary>
        /// TriggerAlarm and its Recursive form have two different ids.
        /// </summary>
        public static readonly Guid IntrusionAreaTriggerAlarm = new Guid("d172dba9-9e7b-548b-a783-aba0547c305c");
        public static readonly Guid IntrusionAreaTriggerAlarmRecursive = new Guid("215848a3-3248-50d9-8ef6-c177e65cb0d5");

        // The ids of the video module's commands (054), each a Guid of its own.
        public static readonly Guid AckAlarm = new Guid("b385f18a-57b4-4c09-94ba-40ee2490e85a");
        /// <summary>
        /// Adding a bookmark has three ids (plain, All and Recursive), while EditBookmark and
        /// RemoveBookmark each have only one.
        /// </summary>
        public static readonly Guid AddBookmark = new Guid("3a19da20-954a-4791-8f7b-991821807475");
        public static readonly Guid AddBookmarkAll = new Guid("93373e7e-9dbb-45d3-93ac-c434a7f282a1");
        public static readonly Guid AddBookmarkRecursive = new Guid("98e32659-f168-4ae4-8ecc-1c09534a8318");
        public static readonly Guid BillonneMoi = new Guid("1b58e91c-7d46-4e2e-89d8-ff1ed2b18823");
        /// <summary>
        /// BlockVideo, UnblockVideo and their Recursive forms make four distinct ids.
        /// </summary>
        public static readonly Guid BlockVideo = new Guid("6862b987-789d-4b8d-8165-0ba107dd9d40");
        public static readonly Guid BlockVideoRecursive = new Guid("e69880f1-2888-4ca5-a6e9-dddabbf9d60f");
        public static readonly Guid BrowseVault = new Guid("4664c64a-6e2a-457a-8b62-7d8cd563a475");
        /// <summary>
        /// This family's multi-tile form ends in AllTiles, not All; ExportVideo follows the same
        /// pattern.
        /// </summary>
        public static readonly Guid ConvertVideo = new Guid("c2f9d524-b66d-4731-8cbc-5e7b81338569");
        public static readonly Guid ConvertVideoAllTiles = new Guid("e935fe3f-d259-4a9f-94d6-c3acd0e50f5f");
        public static readonly Guid DigitalZoomToRegion = new Guid("e97ade29-b2b7-421c-a60b-21f37173b393");
        /// <summary>
        /// A different id from DisplayContent in the first group.
        /// </summary>
        public static readonly Guid DisplayEntity = new Guid("252c0704-df7c-4be1-b8f7-ffcfff374a2b");
        public static readonly Guid DisplaySequence = new Guid("0a7b5092-d13a-45e5-9177-1d188fc5b867");
        public static readonly Guid EditBookmark = new Guid("02b58c7c-8d25-49de-86a5-b7102c3d0222");
        public static readonly Guid ExportVideo = new Guid("70244e87-8172-4ae3-b600-dd12193d1d0c");
        public static readonly Guid ExportVideoAllTiles = new Guid("415c784e-d450-45aa-bf8d-02fefda62aed");
        /// <summary>
        /// Distinct from ForwardAll's id in the tile group.
        /// </summary>
        public static readonly Guid Forward = new Guid("0cb54b8d-d123-4710-ab1e-b5a7aaae7bc4");
        public static readonly Guid GrantVideoPermission = new Guid("2d39f1f9-98e8-4afc-bb0c-018511cea406");
        public static readonly Guid InstantReplay = new Guid("31b8190f-8cbe-46db-9316-d3ab3a6e72a6");
        /// <summary>
        /// JumpBackward and JumpForward each differ from the All ids of the tile group.
        /// </summary>
        public static readonly Guid JumpBackward = new Guid("896b375b-b494-477d-9fc2-3e5ec502722a");
        public static readonly Guid JumpForward = new Guid("5e0e7375-3818-4224-9cea-4290a3a8d744");
        public static readonly Guid LaunchLantedorVideoPlayer = new Guid("1dc9f70d-5e76-438f-91e9-0f633a020997");
        /// <summary>
        /// NextFrame, PlayPause and PreviousFrame each differ from their All ids in the tile group.
        /// </summary>
        public static readonly Guid NextFrame = new Guid("995f7f16-2651-4e4a-8a56-016c78014d39");
        public static readonly Guid PlayPause = new Guid("6010262c-03a6-4dcf-a2b7-75f7fa0e4c19");
        public static readonly Guid PreviousFrame = new Guid("475eff88-76ca-4e02-99e5-716b4e2ee740");
        /// <summary>
        /// A different id from SaveSnapshot and SaveSnapshotAll.
        /// </summary>
        public static readonly Guid PrintSnapshot = new Guid("0f61e608-8fd2-49a7-a7c8-1eec1c0af448");
        /// <summary>
        /// ProtectVideoFile and UnprotectVideoFile, further down, are separate ids.
        /// </summary>
        public static readonly Guid ProtectVideoFile = new Guid("b14a036d-a265-4ac8-a3dd-6aad1d39479c");
        /// <summary>
        /// Clearing an aux, a pattern or a preset each has its own id, apart from PtzSetAux,
        /// PtzSetPreset and the pattern ids.
        /// </summary>
        public static readonly Guid PtzClearAux = new Guid("c945b033-d6b6-4d11-940c-89726d9abbc6");
        public static readonly Guid PtzClearPattern = new Guid("c52e1483-4dd2-4e34-9df1-7d901dda284a");
        public static readonly Guid PtzClearPreset = new Guid("3b2282fb-4a43-4c4b-8f8e-66e6a74e5c0c");
        public static readonly Guid PtzControlCommand = new Guid("9c79409d-4ef9-4afa-a892-986b0427229d");
        public static readonly Guid PtzFlip = new Guid("36dd7eea-69fb-4a84-8fb5-ccf8834d3aa6");
        /// <summary>
        /// Far, near, their Group forms and PtzFocusGroup are five distinct focus ids; stopping
        /// focus is PtzStopFocus.
        /// </summary>
        public static readonly Guid PtzFocusFar = new Guid("8555a483-0ab6-4b4d-ba97-fe853a82c4fd");
        public static readonly Guid PtzFocusFarGroup = new Guid("bf49ee55-eef6-4933-9f88-5fe12cc4e6dc");
        public static readonly Guid PtzFocusGroup = new Guid("6bbada7c-10e8-4b8d-9971-5b617aa37802");
        public static readonly Guid PtzFocusNear = new Guid("218128eb-802e-4d46-a160-a8fe3067bc80");
        public static readonly Guid PtzFocusNearGroup = new Guid("4966f7b2-7fe6-455f-b8c3-807dce4b1391");
        /// <summary>
        /// Going to a preset, setting one and clearing one are three separate ids.
        /// </summary>
        public static readonly Guid PtzGoToPreset = new Guid("22aea1f9-121c-44d8-ab23-457664a1e6c2");
        public static readonly Guid PtzHome = new Guid("a599e3bd-ad79-4e0e-97b3-a87864cab2d8");
        /// <summary>
        /// Close, open, their Group forms and PtzIrisGroup are five distinct iris ids; stopping the
        /// iris is PtzStopIris.
        /// </summary>
        public static readonly Guid PtzIrisClose = new Guid("afedc5e3-5632-4c3b-990e-3aa441595e89");
        public static readonly Guid PtzIrisCloseGroup = new Guid("8aa2ec3d-8ebe-43a2-969e-f6ba64f77871");
        public static readonly Guid PtzIrisGroup = new Guid("b2c6caf2-0508-4775-b910-a411d46c7070");
        public static readonly Guid PtzIrisOpen = new Guid("b880e93c-1f36-47f7-a4e3-10e66f2a8d21");
        public static readonly Guid PtzIrisOpenGroup = new Guid("729832e0-5565-4d32-9d72-1fe8a520312c");
        public static readonly Guid PtzLock = new Guid("aaaef414-128d-4dd7-b459-53b4208ed870");
        /// <summary>
        /// Each menu direction has two ids: the plain name and the name with Up appended, as with
        /// PtzMenuDown and PtzMenuDownUp. For up, the pair is PtzMenuUp and PtzMenuUpUp.
        /// </summary>
        public static readonly Guid PtzMenuDown = new Guid("6dd1de61-6e96-44d3-ad4e-5b16ac7d4be0");
        public static readonly Guid PtzMenuDownUp = new Guid("1aa25c11-21c8-4a2e-a778-d06811d25072");
        public static readonly Guid PtzMenuLeft = new Guid("bfc2bccf-493b-4628-87ac-72d488f1a812");
        public static readonly Guid PtzMenuLeftUp = new Guid("8b058081-7266-4e9c-a76f-d52baf4f0713");
        /// <summary>
        /// Menu off, ok and on each have their own id.
        /// </summary>
        public static readonly Guid PtzMenuOff = new Guid("d91ad9c7-7731-4d64-97cf-ab7b0d9ee212");
        public static readonly Guid PtzMenuOk = new Guid("5af0de2d-98e1-4800-bd41-0f84acda853c");
        public static readonly Guid PtzMenuOn = new Guid("dd0805c7-77bd-48cc-b282-c5e5d0fbe303");
        public static readonly Guid PtzMenuRight = new Guid("2afb8115-a937-4d2d-9c85-ff81eb4a9846");
        public static readonly Guid PtzMenuRightUp = new Guid("ca85cb18-40b5-4837-903b-6baff7575e3e");
        public static readonly Guid PtzMenuUp = new Guid("e4e96456-e7d0-4551-9bba-89070a653d00");
        public static readonly Guid PtzMenuUpUp = new Guid("28b8cd0c-ef6b-4b0e-bdef-c13d27ca7658");
        /// <summary>
        /// PtzPanGroup is separate from PtzPanLeftGroup and PtzPanRightGroup.
        /// </summary>
        public static readonly Guid PtzPanGroup = new Guid("af91c588-467c-408c-a942-99333f22c8d7");
        public static readonly Guid PtzPanLeft = new Guid("85d2c959-c0fe-4ab9-a75a-96f8736b2acf");
        public static readonly Guid PtzPanLeftGroup = new Guid("73ea1b20-cc91-423b-acab-732e90f1d4cf");
        /// <summary>
        /// The four diagonal moves have ids of their own, apart from the plain pan and tilt ids.
        /// </summary>
        public static readonly Guid PtzPanLeftTiltDown = new Guid("e8d525bc-f606-4b47-9938-f7ada57edda4");
        public static readonly Guid PtzPanLeftTiltUp = new Guid("b29155ab-2365-45da-a6f7-8e4928423806");
        public static readonly Guid PtzPanRight = new Guid("db73a593-9743-438e-a110-2da5256c1430");
        public static readonly Guid PtzPanRightGroup = new Guid("df2f051e-c8fe-4338-85cc-99db41282211");
        public static readonly Guid PtzPanRightTiltDown = new Guid("031e844b-9b37-4c25-b9b6-e392397f7c36");
        public static readonly Guid PtzPanRightTiltUp = new Guid("453ec968-f8e4-4d74-8dc0-26c69348a0fc");
        /// <summary>
        /// PtzPanStop and PtzStopPanTilt, further down, are two different ids, as are PtzTiltStop
        /// and PtzStopPanTilt.
        /// </summary>
        public static readonly Guid PtzPanStop = new Guid("140f1fbe-6520-49e4-b1f5-05fa77a52821");
        /// <summary>
        /// Running, starting to record and stopping recording a pattern are three separate ids.
        /// </summary>
        public static readonly Guid PtzRunPattern = new Guid("a3b676c3-af99-4dd3-a540-72612205b5a7");
        public static readonly Guid PtzSetAux = new Guid("f900320a-a4e8-4c8d-8ceb-839e7aa8d65a");
        public static readonly Guid PtzSetPreset = new Guid("3f1d697c-b3bd-415e-a497-ff23cf805c35");
        public static readonly Guid PtzStartRecordingPattern = new Guid("2b7c2781-6ac7-48ff-849c-d9912272ba21");
        public static readonly Guid PtzStopFocus = new Guid("e8bce32c-279f-42ca-bc01-4dee57687431");
        public static readonly Guid PtzStopIris = new Guid("c7744fe3-f96f-48c9-bb69-97f3c71c3509");
        public static readonly Guid PtzStopPanTilt = new Guid("29506da4-67d8-4448-98f8-ee44148dac9d");
        public static readonly Guid PtzStopRecordingPattern = new Guid("e78295a5-278d-4379-9fcb-3ac57a4edb84");
        public static readonly Guid PtzStopZoom = new Guid("9cd8055d-9d71-4273-b53e-01439af11c28");
        /// <summary>
        /// Down, up, their Group forms and PtzTiltGroup are five distinct tilt ids.
        /// </summary>
        public static readonly Guid PtzTiltDown = new Guid("00ad38ea-ba1e-4c9d-be3a-28f9ae8fe57d");
        public static readonly Guid PtzTiltDownGroup = new Guid("dcd0225d-cf98-4418-9dad-e4e59fe4c1ff");
        public static readonly Guid PtzTiltGroup = new Guid("dde78a7c-35fc-4e77-a656-01713f6a2a8c");
        public static readonly Guid PtzTiltStop = new Guid("fefd31d7-f24c-48c0-929e-da2ef9b392b7");
        public static readonly Guid PtzTiltUp = new Guid("921b1e3e-769d-46b6-b010-f2f7b080b0e9");
        public static readonly Guid PtzTiltUpGroup = new Guid("54186cde-8583-4954-80d6-8bb79b590200");
        /// <summary>
        /// PtzZoomGroup is separate from PtzZoomInGroup and PtzZoomOutGroup; stopping zoom is
        /// PtzStopZoom.
        /// </summary>
        public static readonly Guid PtzZoomGroup = new Guid("7499a92b-9792-4425-9c94-caa0d87a7188");
        public static readonly Guid PtzZoomIn = new Guid("3fc83a5c-ff9d-4a31-98fc-aa022bc38028");
        public static readonly Guid PtzZoomInGroup = new Guid("8de5bcca-0497-4e1a-a625-5fcd9ec710f5");
        public static readonly Guid PtzZoomOut = new Guid("71b2c731-c26d-46ca-b9a4-099a1be827e5");
        public static readonly Guid PtzZoomOutGroup = new Guid("e53eb178-bf01-458d-b62e-74aeb35ed584");
        public static readonly Guid RecordingAuxiliary = new Guid("2f15712f-8e90-4997-a800-b4063f14c910");
        /// <summary>
        /// Distinct from AddBookmark's and EditBookmark's ids.
        /// </summary>
        public static readonly Guid RemoveBookmark = new Guid("72d3b9ed-1f8b-4753-be0c-af48a19bc8fc");
        /// <summary>
        /// Distinct from RewindAll's id in the tile group.
        /// </summary>
        public static readonly Guid Rewind = new Guid("a6ddc816-a420-4a76-812d-dfa6f21ffda7");
        /// <summary>
        /// Distinct from SaveSnapshotAll's id in the tile group.
        /// </summary>
        public static readonly Guid SaveSnapshot = new Guid("bfb8e9ee-f0f6-4014-840f-e58061f60c06");
        public static readonly Guid SetPlaybackSpeed = new Guid("016dd7ac-621d-4029-8151-038935b62c79");
        /// <summary>
        /// Starting and stopping a guard tour are two ids.
        /// </summary>
        public static readonly Guid StartGuardTour = new Guid("2791a17c-985a-4760-a82f-fe2d84f9b37c");
        /// <summary>
        /// Starting and stopping recording recursively are two ids, both apart from
        /// ToggleRecording.
        /// </summary>
        public static readonly Guid StartRecordingRecursive = new Guid("0704c569-d68c-4443-802b-58ef0feba73f");
        /// <summary>
        /// StartTalk, StopTalk and ToggleTalk each have a different id from their All forms in the
        /// tile group.
        /// </summary>
        public static readonly Guid StartTalk = new Guid("b471cf33-831e-40bf-afd5-2edd7d334e6b");
        public static readonly Guid StopGuardTour = new Guid("0d7aca80-bffb-4aea-9db6-3a583e8ff0b5");
        public static readonly Guid StopRecordingRecursive = new Guid("9d9730d6-db44-4c85-9fd6-821b2fb852a1");
        public static readonly Guid StopTalk = new Guid("96f859da-316b-4823-ba56-d771157f076a");
        /// <summary>
        /// Switching to live and switching to playback video are separate ids.
        /// </summary>
        public static readonly Guid SwitchLiveVideo = new Guid("379822c7-1185-4e15-a8be-abee012be406");
        public static readonly Guid SwitchPlaybackVideo = new Guid("2551adef-eb86-4d35-8e91-58881c0e163d");
        public static readonly Guid ToggleDiagnosticTimeline = new Guid("35a39d44-e22d-42ce-a327-e91dace86b89");
        public static readonly Guid ToggleDigitalZoom = new Guid("a97d30e8-5a9b-4657-aff9-d2fffba50ee2");
        /// <summary>
        /// Distinct from ToggleListenAll's id in the tile group.
        /// </summary>
        public static readonly Guid ToggleListen = new Guid("61494d85-3106-4f47-9e4d-6e3a5915014b");
        public static readonly Guid ToggleLoop = new Guid("ef8e1677-b85c-4bb4-909f-667092f6d2ec");
        /// <summary>
        /// Distinct from ToggleRecordingAll's id in the tile group.
        /// </summary>
        public static readonly Guid ToggleRecording = new Guid("3d525be4-0944-4958-b536-ece495e9a72e");
        public static readonly Guid ToggleRedirectionStatus = new Guid("6e2c04c1-5252-4d64-8c73-8d082345178b");
        /// <summary>
        /// Distinct from ToggleSlowMotionAll's id in the tile group.
        /// </summary>
        public static readonly Guid ToggleSlowMotion = new Guid("0d5f4ad5-899f-4a12-8d23-43d925fc2e58");
        public static readonly Guid ToggleStatusSummary = new Guid("761307e5-a887-4e9f-b47d-aaccbb5e6cd5");
        /// <summary>
        /// The All form of ToggleTailing, whose id sits in the tile group.
        /// </summary>
        public static readonly Guid ToggleTailingAll = new Guid("122edd3e-9f35-41a0-8498-3e061dab831e");
        public static readonly Guid ToggleTalk = new Guid("69ef2775-6196-49d3-88c3-6dc43780ad00");
        public static readonly Guid UnblockVideo = new Guid("f2909d6a-4ff1-4cd4-9eb1-c684a0e76788");
        public static readonly Guid UnblockVideoRecursive = new Guid("48f5befc-fcb0-4828-bb38-c64d093c1a89");
        /// <summary>
        /// Pairs with ProtectVideoFile above under a different id.
        /// </summary>
        public static readonly Guid UnprotectVideoFile = new Guid("d858a9f8-b17a-43d7-964f-db63175289e3");
        public static readonly Guid VideoInformation = new Guid("84de0c6d-4595-42d0-8c85-3a8f814fecc5");
        // Named by 039 (the access-control module's commands and contextual actions).
        public static readonly Guid LaunchAccessTroubleshooterTool = new Guid("437574bf-a9e4-4f56-90df-a03ff4a525ec");
        /// <summary>
        /// The three launch-tool ids here are separate from LaunchBadgePrintingTool at the end of
        /// the class.
        /// </summary>
        public static readonly Guid LaunchImportTool = new Guid("c2331e31-69ed-4f0a-ab26-ac69f7c387b2");
        public static readonly Guid LaunchUnitDiscoveryTool = new Guid("9b2fe7a5-0450-48a3-bed9-c88894613322");
        /// <summary>
        /// Shunting and removing a shunt, for reader in and reader out, make four distinct ids.
        /// </summary>
        public static readonly Guid RemoveShuntDoorReaderIn = new Guid("248ce9ae-82af-4017-b93f-7e96df6b0d10");
        public static readonly Guid RemoveShuntDoorReaderOut = new Guid("21f250ba-2b5f-4d71-a90a-960c23b25a5d");
        /// <summary>
        /// SelectColumns and ToggleSelector are unrelated values.
        /// </summary>
        public static readonly Guid SelectColumns = new Guid("1bc8d8c5-44d1-44e3-99df-0aad45c87a56");
        public static readonly Guid ShuntDoorReaderIn = new Guid("d7d764f8-8139-4e85-89eb-a19a2584e492");
        public static readonly Guid ShuntDoorReaderOut = new Guid("186357ac-c6e5-45e9-a289-2e3a9d942514");
        public static readonly Guid ToggleSelector = new Guid("d7826037-4c5c-429f-af53-b16ae6f946fd");
        // Named by 039 (the access-control module's door and badge commands).
        public static readonly Guid UnlockDoorAll = new Guid("f0677408-bbd8-4bcd-847a-5632dd2d0fd4");
        /// <summary>
        /// Distinct from OverrideUnlockSchedule in the first group.
        /// </summary>
        public static readonly Guid OverrideUnlockScheduleRecursive = new Guid("1be4bf92-9aeb-4eaf-ba4c-a36712cc97f0");
        /// <summary>
        /// Only the Recursive form of cancelling an override has an id in this class.
        /// </summary>
        public static readonly Guid CancelOverrideUnlockScheduleRecursive = new Guid("39bec608-e101-45e0-ac08-16f20800bcab");
        /// <summary>
        /// An id of its own, separate from the door ids around it.
        /// </summary>
        public static readonly Guid ForgiveAntipassback = new Guid("4c972995-20b3-4daa-ab4c-ea84b9cda7d4");
        /// <summary>
        /// Separate from the launch-tool ids of the group above.
        /// </summary>
        public static readonly Guid LaunchBadgePrintingTool = new Guid("5f9f95c2-d55a-412c-882f-e3b89570d785");
    }
}
