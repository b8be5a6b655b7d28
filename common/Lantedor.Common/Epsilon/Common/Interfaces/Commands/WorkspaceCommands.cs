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
        public static readonly Guid ClearTile = new Guid("16f9ea27-310d-5f08-9f2e-44ec8ee35658");
        public static readonly Guid CyclePatternNext = new Guid("8e5d1d7e-7a26-556b-9537-bb83cd9eeebd");
        public static readonly Guid CyclePatternPrevious = new Guid("a76ccb08-48df-54c8-bfc0-1a9d24fdd337");
        public static readonly Guid ForwardAll = new Guid("2f3344bd-0bb4-5b04-8bd4-f92d7446ef20");
        public static readonly Guid GotoNextContentInCycle = new Guid("da172911-80c4-56bb-b8ec-8759288494ac");
        public static readonly Guid GotoNextContentInCycleAll = new Guid("22cd99b9-eb96-5f4b-aa70-d8fcf4fed34f");
        public static readonly Guid GotoPrevContentInCycle = new Guid("a19aa99e-d4e8-502a-b5d7-2067c9b61425");
        public static readonly Guid GotoPrevContentInCycleAll = new Guid("3dd5697f-1b9a-59ab-933c-0d3e67f3348d");
        public static readonly Guid JumpBackwardAll = new Guid("d95fd545-6d73-531e-a8cd-5e820494cc2f");
        public static readonly Guid JumpForwardAll = new Guid("7ad9b455-524f-56b4-b76c-ad09ca10ae5e");
        public static readonly Guid ModifyPattern = new Guid("b45afde5-3740-56bc-b76e-5b70959e802a");
        public static readonly Guid NavigateBackTile = new Guid("9766ad9c-703c-560a-bbe9-87ec1cba4a47");
        public static readonly Guid NavigateForwardTile = new Guid("ada1cf96-ea59-5a89-8695-176877aa7f42");
        public static readonly Guid NavigateHomeTile = new Guid("6968eed8-e376-5ba9-8eaa-f3934b670be4");
        public static readonly Guid NextFrameAll = new Guid("31cafedb-cd30-56c3-b1fe-86a48aa64a2b");
        public static readonly Guid PlayPauseAll = new Guid("67895815-9e89-5810-9bac-b362099ad10c");
        public static readonly Guid PreviousFrameAll = new Guid("58dbf30a-b3db-5cf4-b807-be9061d03703");
        public static readonly Guid PuzzleMoi = new Guid("f2579455-0037-50c8-9745-267b11348274");
        public static readonly Guid RecordIncident = new Guid("a1e4f1c5-a036-546c-80fc-2b3ff2e68ea0");
        public static readonly Guid ReloadTile = new Guid("18301bc2-9ab4-505a-96a1-bf43390bc0e1");
        public static readonly Guid ReportIncident = new Guid("d33a5676-e64f-5648-8c3f-4a6e6028b1cc");
        public static readonly Guid RewindAll = new Guid("7d50efb0-513d-579e-a6d0-abfd6a8f3b9d");
        public static readonly Guid SaveSnapshotAll = new Guid("2f017efe-9712-50c6-9feb-1960d5c51db7");
        public static readonly Guid SelectNextTile = new Guid("1859ab48-ad55-5847-8c3d-79b01b0c0915");
        public static readonly Guid SelectPreviousTile = new Guid("9c6198ff-a226-5531-aabb-911d99b0f149");
        public static readonly Guid SelectTile = new Guid("fe5b226e-f92d-53dc-847b-34705acef538");
        public static readonly Guid SelectTilePattern = new Guid("69e77e9a-45a9-5f2a-995e-55079905ce38");
        public static readonly Guid SetPlaybackSpeedAll = new Guid("c6e4aa91-b2a2-51df-8daa-8b31b047a446");
        public static readonly Guid ShowCanvasAndReportPane = new Guid("39f6cf0b-0f08-5e5c-9c1e-1a5e6edaea81");
        public static readonly Guid ShowOnlyCanvasPane = new Guid("0f474e67-e287-5e16-b377-6553d0f0f47c");
        public static readonly Guid ShowOnlyReportPane = new Guid("8b928952-e6d6-51ff-8650-888961a48726");
        public static readonly Guid StartTalkAll = new Guid("7b304897-ebd5-5622-b981-5759a2223111");
        public static readonly Guid StopCycling = new Guid("da883671-5db9-5ea4-b407-85f764c14d69");
        public static readonly Guid StopCyclingAll = new Guid("7ed09e17-426a-5941-be55-142f09532a12");
        public static readonly Guid StopTalkAll = new Guid("a75e259a-2692-5398-b7c0-9110eae4848f");
        public static readonly Guid SwitchLiveVideoAll = new Guid("e3cc29b4-3ecc-5c7f-bfa0-287b78ca2856");
        public static readonly Guid SynchronizeVideo = new Guid("d7ebfd4a-cedc-5d8f-8397-809a6311450f");
        public static readonly Guid ToggleAlarmTracking = new Guid("93b5b3c1-eb02-521c-ac47-3e523c23b4fc");
        public static readonly Guid ToggleExpandTile = new Guid("8cbe224b-4037-56cb-ad79-44a7506e9aeb");
        public static readonly Guid ToggleFullscreenTile = new Guid("34274cc6-dda7-5f27-8e19-e84bc2e77147");
        public static readonly Guid ToggleListenAll = new Guid("5b8c1b04-1716-5277-b994-190bba9fa353");
        public static readonly Guid TogglePack = new Guid("c09b883c-e696-5662-ae1c-3b44972e8503");
        public static readonly Guid TogglePropertiesPane = new Guid("b3481c4a-c77b-5621-be70-db9879c92b4c");
        public static readonly Guid ToggleRecordingAll = new Guid("d1082b42-d2b6-54ce-ab8c-d0437186f18e");
        public static readonly Guid ToggleShowTilesOnly = new Guid("9f183c40-d7ae-53ae-9380-3b1bc5efdae1");
        public static readonly Guid ToggleSlowMotionAll = new Guid("a9e23b2e-7873-5cbe-940d-17d3dba319b4");
        public static readonly Guid ToggleStartStopCycling = new Guid("5590c628-57c9-5c3d-bb8b-fe5d771e7a9d");
        public static readonly Guid ToggleStartStopCyclingAll = new Guid("960b9425-6ee9-5de3-8aad-05b526c24660");
        public static readonly Guid ToggleTailing = new Guid("0531e585-1fd4-5f9c-b8be-4f900f839c17");
        public static readonly Guid ToggleTalkAll = new Guid("f43bdbe9-e282-5fab-a3ee-62ccc7c593eb");
        public static readonly Guid ToggleTracking = new Guid("8933b3ec-e2a5-5875-a3c3-9a1d62c43aba");
        /// <summary>The intrusion area commands (043): arm, disarm, trigger, silence and acknowledge an area, or every area of an area.</summary>
        public static readonly Guid IntrusionAreaAckAlarm = new Guid("39babfef-8894-5140-8eda-15e1185345cc");
        public static readonly Guid IntrusionAreaArm = new Guid("f133a867-b9ac-5092-a60d-e466787b06c9");
        public static readonly Guid IntrusionAreaDisarm = new Guid("a3a8e38d-742a-5712-ae66-3a4c12db9f34");
        public static readonly Guid IntrusionAreaDisarmRecursive = new Guid("0aa1718d-d49f-56b1-9255-4efd5a8d1996");
        public static readonly Guid IntrusionAreaMasterArm = new Guid("eaeff242-916d-5371-ae4d-2edcca2fbe4e");
        public static readonly Guid IntrusionAreaMasterArmRecursive = new Guid("ee035395-3ced-5193-a3ec-379202a01b3e");
        public static readonly Guid IntrusionAreaPerimeterArm = new Guid("99988cb0-07ae-57a8-80f3-0aab0d57d236");
        public static readonly Guid IntrusionAreaPerimeterArmRecursive = new Guid("d16482ca-6651-5507-b0e7-60cc666cf942");
        public static readonly Guid IntrusionAreaSilenceAlarm = new Guid("bdd546a1-9865-56ed-9891-9411297cfe8b");
        public static readonly Guid IntrusionAreaTriggerAlarm = new Guid("d172dba9-9e7b-548b-a783-aba0547c305c");
        public static readonly Guid IntrusionAreaTriggerAlarmRecursive = new Guid("215848a3-3248-50d9-8ef6-c177e65cb0d5");
    }
}
