/*
 * Builds parking sessions from their events and updates the rule assigned to a session. Each read
 * gets an event repository through a unit of work that shares this repository's connection and
 * transaction. It loads the matching events and groups them by session id into Session objects.
 * Writes go through a helper that logs the SQL, and any exception message, to the console and then
 * rethrows.
 */
using Dapper;

using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Database.Repository;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
  public class SessionRepository : Repository<Model.Session>, ISessionRepository
  {
    public SessionRepository() : this(null)
    {
    }

    public SessionRepository(IDbTransaction transaction) : base(transaction)
    {
    }

    public override async Task<Model.Session> GetAsync(Guid sessionId)
    {
      using (var uow = new UnitOfWork(Connection, Transaction))
      {
        var events = await uow.GetSpecificRepository<Model.Event, IEventRepository, EventRepository>().GetBySessionAsync(sessionId);
        // All events for the id go into one Session, so no grouping is needed.
        return new Model.Session(events);
      }
    }

    public async Task<IEnumerable<Model.Session>> GetAsync(IEnumerable<Guid> sessionIds)
    {
      using (var uow = new UnitOfWork(Connection, Transaction))
      {
        var events = (await uow.GetSpecificRepository<Model.Event, IEventRepository, EventRepository>().GetBySessionAsync(sessionIds)).ToList();

        var sessions = new List<Model.Session>();
        // GroupBy keeps the order in which each session id first appears in the event list. Events
        // with a null session id would form one group of their own.
        foreach (IGrouping<Guid?, Model.Event> group in events.GroupBy(e => e.SessionId))
        {
          var parkingSession = new Model.Session(group);
          sessions.Add(parkingSession);
        }
        return sessions;
      }
    }

    public async Task<IEnumerable<Model.Session>> GetAsync(SessionQuery filters)
    {
      using (var uow = new UnitOfWork(Connection, Transaction))
      {
        var events = (await uow.GetSpecificRepository<Model.Event, IEventRepository, EventRepository>().GetAsync(filters)).ToList();

        var sessions = new List<Model.Session>();
        foreach (IGrouping<Guid?, Model.Event> group in events.GroupBy(e => e.SessionId))
        {
          var parkingSession = new Model.Session(group);
          sessions.Add(parkingSession);
        }
        return sessions;
      }
    }

    public async Task<int> UpdateRuleAsync(Guid sessionId, Guid ruleId)
    {
      var sql = "UPDATE [ParkingEvents] SET [RuleId] = @RuleId " +
                "WHERE [SessionId] = @SessionId;";

      // Both values are bound as parameters. The result is the number of event rows changed, so
      // zero means the session had no events.
      return await RunNonQueryAsync(sql, new {SessionId = sessionId, RuleId = ruleId});
    }

    private async Task<int> RunNonQueryAsync(string sql, object param)
    {
      try
      {
        Console.WriteLine($"SessionRepository.RunNonQueryAsync: {sql}");
        return await Connection.ExecuteAsync(sql, param, Transaction);
      }
      catch (Exception e)
      {
        Console.WriteLine(e.Message);
        // A bare throw rethrows the original exception with its stack trace intact.
        throw;
      }
    }
  }
}
