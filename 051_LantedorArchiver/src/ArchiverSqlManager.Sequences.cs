// The sequence query handler OnPlaybackQuery dispatches to (ArchiverSequenceQuery), missing from
// the first commit: it finds the camera's unique sources, runs SequenceQuerySingleSource for each
// (which builds the sequences from the recording events), and answers with the rows of all.
namespace Lantedor.Archiver
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Archiver.Database;
    using Lantedor.Archiver.Database.Data;
    using Lantedor.Archiver.Database.Query;
    using Lantedor.Archiver.DataSets;
    using Lantedor.Archiver.Entities;
    using Lantedor.Concurrency;
    using Microsoft.Ccr.Core;
    using IteratorHandler = System.Collections.Generic.IEnumerator<Microsoft.Ccr.Core.ITask>;

    partial class ArchiverSqlManager
    {
        /// <summary>
        /// A CCR iterator: each yield suspends it until the awaited port gets a message. It looks
        /// up the unique sources of query.EntityIdentifier and runs SequenceQuerySingleSource for
        /// them one after another. It then gathers their rows into one SequenceDataSet and answers
        /// with it, with Timeout as the error when any step failed.
        /// </summary>
        private IteratorHandler ArchiverSequenceQuery(ArchiverSequenceQuery query)
        {
            // Rows added at the end must belong to ds.Sequences, since a DataTable refuses a row
            // created by another table; ds is therefore handed to every single-source argument.
            var ds = new SequenceDataSet();
            var port = new Port<IAsyncResult>();
            IAsyncResult asyncResult = null;
            ArchiverDatabase.BeginGetData<UniqueSource>(new SourceSearchCriteria(query.EntityIdentifier), new List<UniqueSource>(), port.Post, null);
            // A one-time receiver: the iterator resumes once BeginGetData has posted its
            // IAsyncResult to port.
            yield return Arbiter.Receive(false, port, value => asyncResult = value);

            List<UniqueSource> sources;
            var error = ArchiverQueryError.None;
            try
            {
                sources = ArchiverDatabase.EndGetDataThrowingIfNotConnected<UniqueSource>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: no sources for the sequence query of {0}", query.EntityIdentifier);
                sources = new List<UniqueSource>();
                // Any failure, not only a timeout, is reported as Timeout. With no sources the
                // loop does nothing and an empty dataset is returned.
                error = ArchiverQueryError.Timeout;
            }

            foreach (var source in sources)
            {
                // A fresh port per source, so each wait below only takes the answer of the source
                // just started.
                var responsePort = new PortSet<List<SequenceDataSet.SequencesRow>, Exception>();
                yield return new SafeIterativeTask<SequenceQuerySingleSourceArg>(
                    new SequenceQuerySingleSourceArg(query, source, ds, responsePort), SequenceQuerySingleSource);
                List<SequenceDataSet.SequencesRow> rows = null;
                // Exactly one branch runs. A failed source leaves rows null, adds nothing, and the
                // loop goes on: with three sources where the second fails, the answer holds the
                // rows of the first and third, with error Timeout.
                yield return Arbiter.Choice(responsePort, value => rows = value, ex =>
                {
                    Logger.TraceWarning(ex, "SqlManager: sequences of source {0} failed", source);
                    error = ArchiverQueryError.Timeout;
                });
                if (rows != null)
                    foreach (var row in rows)
                        ds.Sequences.Rows.Add(row);
            }

            ReturnQueryResult<SequenceQueryCompletedEventArgs, SequenceDataSet>(query, ds, error);
        }
    }
}
