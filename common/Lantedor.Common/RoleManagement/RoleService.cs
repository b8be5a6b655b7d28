using System;
using System.Threading.Tasks;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.Role;
using Lantedor.Synergis.Routables.Actions.Diagnostic;

namespace Lantedor.RoleManagement
{
    /// <summary>
    /// Base of a role: the service the server process loads for one role entity of the Directory.
    /// The process publishes it in its domain, hands it the role's guid and the Directory proxy,
    /// then calls <see cref="OnRoleLoaded"/>; disposing it runs <see cref="OnDispose"/>, which by
    /// default waits for <see cref="OnDisposeAsync"/>.
    /// </summary>
    public abstract class RoleService : LantedorService
    {
        private readonly RoleHealthComponent m_healthComponent = new RoleHealthComponent();

        /// <summary>The role entity this service runs.</summary>
        public Guid RoleEntityGuid { get; private set; }

        /// <summary>The role's connection to the Directory.</summary>
        public IDatastoreProxy SharedProxy { get; private set; }

        /// <summary>The role's health items, which its diagnosis reports.</summary>
        public IHealthComponent HealthComponent
        {
            get { return m_healthComponent; }
        }

        /// <summary>Raised when a health item of the role is set or cleared.</summary>
        public event EventHandler<HealthChangedEventArgs> HealthChanged
        {
            add { m_healthComponent.HealthChanged += value; }
            remove { m_healthComponent.HealthChanged -= value; }
        }

        /// <summary>Called by the server process once the role is published: sets its entity and proxy, then runs <see cref="OnRoleLoaded"/>.</summary>
        public void LoadRole(Guid roleEntityGuid, IDatastoreProxy sharedProxy)
        {
            if (ServiceDomain == null)
                throw new InvalidOperationException("The role must be published in a service domain before it is loaded.");
            RoleEntityGuid = roleEntityGuid;
            SharedProxy = sharedProxy;
            OnRoleLoaded();
        }

        /// <summary>Asks the role for its diagnosis, answered through the completion.</summary>
        public void Diagnose(IRequestCompletion<DiagnosticResponse> completion)
        {
            DiagnoseRole(completion);
        }

        /// <summary>Asks the role for the diagnosis of one of its entities, answered through the completion.</summary>
        public void Diagnose(Guid entity, IRequestCompletion<DiagnosticResponse> completion)
        {
            DiagnoseEntity(entity, completion);
        }

        protected virtual void OnRoleLoaded()
        {
        }

        protected override void OnDispose()
        {
            OnDisposeAsync().GetAwaiter().GetResult();
        }

        protected virtual Task OnDisposeAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>By default, the role's health items.</summary>
        protected virtual void DiagnoseRole(IRequestCompletion<DiagnosticResponse> completion)
        {
            var response = new DiagnosticResponse();
            response.LogItems.AddRange(HealthComponent.DiagnosticItems.Values);
            completion.SetResponse(response);
        }

        /// <summary>By default, no items.</summary>
        protected virtual void DiagnoseEntity(Guid entity, IRequestCompletion<DiagnosticResponse> completion)
        {
            completion.SetResponse(new DiagnosticResponse());
        }

        /// <summary>A report query that the Directory routes to the role; the role answers through the Directory.</summary>
        public virtual void ProcessQuery(int uniqueId, Guid querySource, IReportQuery query)
        {
        }
    }
}
