// Written from its callers in 054 (the sequence page's commands): the sequence's children, edited in place and
// written back to the sequence entity.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>The Config Tool page of a camera sequence: the entities it shows, in order.</summary>
    public class SequencePagePresenter : ConfigurationSubPagePresenter
    {
        public ObservableCollection<SequenceChildModel> Children { get; } = new ObservableCollection<SequenceChildModel>();

        /// <summary>True when the user may change the sequence.</summary>
        public bool IsEditable => !IsReadOnly && Entity is IBOSequence;

        public override IConfigurationSubPageView CreateView()
        {
            return new SequencePage();
        }

        /// <summary>Lists the sequence's children.</summary>
        public override void RefreshData()
        {
            base.RefreshData();
            Children.Clear();
            if (Entity is IBOSequence sequence)
                foreach (var child in sequence.SequenceChildList)
                    Children.Add(new SequenceChildModel(child, Proxy?.EntityManager.GetEntity<IBOEntity>(child.Entity)?.Name));
        }

        /// <summary>Adds the cameras the user picks at the end of the sequence.</summary>
        public void AddChild()
        {
            using (var dialog = new EntityBrowserDlg())
            {
                dialog.Initialize(Workspace);
                dialog.EntityTypes.Add(EntityType.Camera);
                if (dialog.ShowDialog() != true)
                    return;
                foreach (Guid camera in dialog.SelectedEntities)
                    Children.Add(new SequenceChildModel(new SequenceChild { Entity = camera }, Proxy?.EntityManager.GetEntity<IBOEntity>(camera)?.Name));
            }
            Save();
        }

        /// <summary>Edits the child in the sequence child dialog; the dialog's child replaces it when accepted.</summary>
        public void EditChild(SequenceChildModel child)
        {
            int index = Children.IndexOf(child);
            if (index < 0)
                return;
            var dialog = new AddModifySequenceChildDialog();
            dialog.Initialize(Workspace, child.Child);
            if (dialog.ShowDialog() != true || !(dialog.SequenceChildData is SequenceChild edited))
                return;
            Children[index] = new SequenceChildModel(edited, Proxy?.EntityManager.GetEntity<IBOEntity>(edited.Entity)?.Name);
            Save();
        }

        public void DeleteChild(SequenceChildModel child)
        {
            if (Children.Remove(child))
                Save();
        }

        public void MoveUpChild(SequenceChildModel child)
        {
            Move(child, -1);
        }

        public void MoveDownChild(SequenceChildModel child)
        {
            Move(child, 1);
        }

        private void Move(SequenceChildModel child, int offset)
        {
            int index = Children.IndexOf(child);
            if (index < 0 || index + offset < 0 || index + offset >= Children.Count)
                return;
            Children.Move(index, index + offset);
            Save();
        }

        /// <summary>Writes the children, in their order, to the sequence.</summary>
        private void Save()
        {
            if (!(Entity is IBOSequence sequence))
                return;
            sequence.BeginEdit();
            sequence.SequenceChildList.Clear();
            sequence.SequenceChildList.AddRange(Children.Select(c => c.Child));
            sequence.EndEdit();
        }
    }
}
