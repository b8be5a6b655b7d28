// The ids of the workspace commands that 049's menus and pages run, written from their callers.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Commands
{
    /// <summary>The ids of the workspace's built-in commands (ICommandManager[id]).</summary>
    public static class WorkspaceCommands
    {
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
    }
}
