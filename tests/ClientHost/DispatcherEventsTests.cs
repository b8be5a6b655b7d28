using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Threading;
using ClientHost;
using Lantedor.Archiver.Entities.Entities;
using Lantedor.Directory.StandIn;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Xunit;

namespace Tests.ClientHost
{
    // The client host connects on its UI thread with that thread's dispatcher context in place: the Directory stand-in's
    // change notices and query answers come on that thread, after the call that caused them returned. So 054's tile
    // viewer (OnEntityInvalidated, setting its content's Recording; a WPF object followed through the code) hears the
    // recording change its record button asked for on the UI thread, and a report has stored the query's cookie first.
    public class DispatcherEventsTests
    {
        private static readonly Guid Lobby = new Guid("b7e0c7d4-2a61-4f0e-9c55-0d7a1c2e3f41");

        [Fact]
        public void A_recording_change_and_a_query_answer_come_on_the_connecting_dispatcher_after_the_call_returned()
        {
            Dispatcher ui = null;
            var started = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                ui = Dispatcher.CurrentDispatcher;
                started.Set();
                // Mono's Dispatcher.Run pushes one frame shared by every thread (another test's dispatcher may run it): a frame of its own.
                Dispatcher.PushFrame(new DispatcherFrame());
            }) { IsBackground = true };
            thread.Start();
            started.Wait();
            var called = new ManualResetEventSlim();
            var invalidated = new ManualResetEventSlim();
            var answered = new ManualResetEventSlim();
            bool loggedOn = false, returned = false, invalidatedAfter = false, answeredAfter = false;
            Thread invalidatedOn = null, answeredOn = null;
            int cookie = 0, answerId = -1;
            try
            {
                // As the client host's UI thread connects, then as 054's VideoContent.StartRecording asks the camera and 040's
                // AccessReport stores its query's cookie (Mono's Dispatcher.Invoke does not return: the calls are begun).
                ui.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
                {
                    var directory = DirectoryServer.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directories", "client.xml"), BOMap.Creators);
                    // The dispatcher's context, in place at the connect as in the client host. Mono's is a shell whose members
                    // throw (its Post, and CreateCopy that Task.Run calls): it is put in place unconstructed, for the connect only.
                    SynchronizationContext.SetSynchronizationContext((SynchronizationContext)FormatterServices.GetUninitializedObject(typeof(DispatcherSynchronizationContext)));
                    DirectoryProxy proxy = directory.Connect(ApplicationType.SecurityDesk);
                    SynchronizationContext.SetSynchronizationContext(null);
                    var workspace = new ClientWorkspace(proxy, ApplicationType.SecurityDesk);
                    loggedOn = proxy.Logon("admin", "admin");
                    workspace.Proxy.EntityManager.EntityInvalidated += (s, e) => { invalidatedOn = Thread.CurrentThread; invalidatedAfter = returned; invalidated.Set(); };
                    workspace.Proxy.EntityManager.EntityQueryCompleted += (s, e) => { answeredOn = Thread.CurrentThread; answeredAfter = cookie != 0; answerId = e.UniqueId; answered.Set(); };
                    workspace.Proxy.EntityManager.GetEntity<IBOCamera>(Lobby).StartRecording(TimeSpan.Zero, RecordingInitiator.UIManual, Guid.Empty);
                    returned = true;
                    cookie = workspace.Proxy.EntityManager.BeginEntityQuery(new EntityGuidQuery());
                    called.Set();
                }));

                Assert.True(called.Wait(5000));
                Assert.True(loggedOn);
                Assert.True(invalidated.Wait(5000));
                Assert.Same(thread, invalidatedOn);
                Assert.True(invalidatedAfter);
                Assert.True(answered.Wait(5000));
                Assert.Same(thread, answeredOn);
                Assert.True(answeredAfter);
                Assert.Equal(cookie, answerId);
            }
            finally
            {
                ui.InvokeShutdown();
            }
        }
    }
}
