/*
 * Offers "go to unit" on a single selected camera and opens the configuration view of the video
 * unit that camera belongs to. CanExecute resolves the selected guid to a camera and the camera's
 * Unit guid to a video unit. Execute resolves the camera again and passes its Unit guid to the
 * workspace's configuration service.
 */
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Interfaces;
using System;

namespace Lantedor.VideoSurveillance.Module.ContextualActions
{
	[ContextualAction(500, "{534BD753-DDEB-40DA-9B99-2CEAFAE55907}")]
	public sealed class GoToUnitContextualAction : CommonTaskContextualAction
	{
		public override Guid Id
		{
			get
			{
				return new Guid("{E3B3EAB2-EAF3-4ED5-8C0A-24B2D5D89290}");
			}
		}

		public GoToUnitContextualAction()
		{
			base.Icon = ImageProvider.GetImageSource(Images.SmallImage.VideoUnit);
			base.Name = TLanguage.GetString(13620);
		}

		public override bool CanExecute(IConfigurationContextualActionContext context)
		{
			if (!base.CanExecute(context))
			{
				return false;
			}
			bool result = false;
			var actionContext = context;
			// A null context, a null selection, or any count other than exactly one leaves result
			// false.
			if (actionContext != null && actionContext.SelectedEntities != null && actionContext.SelectedEntities.Count == 1)
			{
				Guid guid = actionContext.SelectedEntities[0];
				IBOCamera entity = base.Proxy.EntityManager.GetEntity<IBOCamera>(guid);
				if (entity != null)
				{
					// The action is offered only when the camera's Unit guid resolves to a video
					// unit entity, not merely when the camera exists.
					result = (base.Proxy.EntityManager.GetEntity<IBOVideoUnit>(entity.Unit) != null);
				}
			}
			return result;
		}

		public override bool Execute(IConfigurationContextualActionContext context)
		{
			if (!base.CanExecute(context))
			{
				return false;
			}
			var result = false;
			var actionContext = context;
			if (actionContext != null)
			{
				var selectedEntities = actionContext.SelectedEntities;
				// Unlike CanExecute, this accepts more than one selected entity and acts only on
				// the first one.
				if (selectedEntities != null && selectedEntities.Count >= 1)
				{
					var guid = actionContext.SelectedEntities[0];
					var entity = base.Proxy.EntityManager.GetEntity<IBOCamera>(guid);
					if (entity != null)
					{
						((Lantedor.Workspace.IWorkspace)base.Workspace).Services.Get<IConfigurationService>().DisplayEntity(entity.Unit);
					}
				}
			}
			// result is never set in this method, so the value returned is false.
			return result;
		}
	}
}
