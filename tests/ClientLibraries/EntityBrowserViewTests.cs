using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Xunit;

namespace Tests.ClientLibraries
{
    // 049: an entity browser view leaves out the entities a synchronisation role keeps unless the view allows them
    // (054's transfer and restore views set AllowSynchronizedEntities after Initialize).
    public class EntityBrowserViewTests
    {
        class AreaView : EntityBrowserFlatView
        {
            public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection(new[] { EntityType.Area });
        }

        [Fact]
        public void SynchronisedEntitiesAreShownOnlyWhenAllowed()
        {
            var view = new AreaView();
            view.Initialize(null, null);
            var synchronised = new FakeEntity(EntityType.Area) { Synchronised = true };

            Assert.True(view.CanInsertEntity(new FakeEntity(EntityType.Area)));
            Assert.False(view.CanInsertEntity(synchronised));
            view.AllowSynchronizedEntities = true;
            Assert.True(view.CanInsertEntity(synchronised));
        }
    }
}
