// Written from its callers in 054 (the vault's video items show the preview frames kept for a video file): the
// frames kept by file. Nothing in the checkout decodes or adds frames, so a video shows its icon.
using System;
using System.Collections.Generic;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public class PreviewFramesManager
    {
        public static PreviewFramesManager Instance { get; } = new PreviewFramesManager();

        private readonly Dictionary<string, List<System.Drawing.Image>> m_frames = new Dictionary<string, List<System.Drawing.Image>>(StringComparer.OrdinalIgnoreCase);

        public bool IsItemInCache(VaultItem item)
        {
            return item.FilePath != null && m_frames.ContainsKey(item.FilePath);
        }

        public List<System.Drawing.Image> GetFramesFromCache(VaultItem item)
        {
            List<System.Drawing.Image> frames;
            return item.FilePath != null && m_frames.TryGetValue(item.FilePath, out frames) ? frames : new List<System.Drawing.Image>();
        }
    }
}
