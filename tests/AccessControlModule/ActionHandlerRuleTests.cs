using System;
using Lantedor.Epsilon.ModuleAccessControl.ActionHandlers;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Tests.ClientLibraries;
using Xunit;

namespace Tests.AccessControlModule
{
    // 039's action handlers: the client refuses the antipassback exemption and people count reset it may not send (an
    // entity the user does not see, everyone exempted by a user who is no administrator, an action of another kind),
    // and the import without an administrator or the import feature's licence.
    public class ActionHandlerRuleTests
    {
        private readonly FakeProxy m_proxy = new FakeProxy();

        private T Handler<T>() where T : Lantedor.Epsilon.ModuleGeneral.ActionHandlers.ActionHandler, new()
        {
            var handler = new T();
            handler.Initialize(new FakeWorkspace(m_proxy));
            return handler;
        }

        [Fact]
        public void An_exemption_or_reset_is_sent_only_on_an_entity_the_user_sees()
        {
            var area = m_proxy.Add(new FakeArea());
            var exemption = Handler<AntiPassbackExemptionActionHandler>();
            Assert.Equal(ActionType.AntiPassback, exemption.ActionType);
            Assert.True(exemption.CanExecute(new AntipassbackExemptionAction { EntityToExempt = m_proxy.User.EntityGuid }));
            Assert.False(exemption.CanExecute(new AntipassbackExemptionAction { EntityToExempt = Guid.NewGuid() }));
            Assert.False(exemption.CanExecute(new AntipassbackExemptionAction { ExemptEveryone = true }));
            Assert.False(exemption.CanExecute(new ResetPeopleCountAction { Area = area.EntityGuid }));

            var reset = Handler<PeopleCountResetActionHandler>();
            Assert.Equal(ActionType.AntipassbackResetPeopleCount, reset.ActionType);
            Assert.True(reset.CanExecute(new ResetPeopleCountAction { Area = area.EntityGuid }));
            Assert.False(reset.CanExecute(new ResetPeopleCountAction { Area = Guid.NewGuid() }));

            Assert.False(Handler<ImportActionHandler>().CanExecute(new ResetPeopleCountAction()));
        }
    }
}
