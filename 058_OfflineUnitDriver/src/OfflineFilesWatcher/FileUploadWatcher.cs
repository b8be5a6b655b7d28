/*
 * Polls a folder every ten seconds and reports a matching file once its size has stayed the same
 * across two listings and it can be opened exclusively. CreateSource picks the listing source from
 * the connection's model name. ObserveFilesChanges pairs listings, compares sizes per path and
 * drops files already reported. ObserveUploadedFiles applies the extension filter and reduces
 * events to paths. All pairing steps share one set of reported paths, which forgets any path
 * missing from the newest listing.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using UnitDriverCommon;

namespace OfflineUnitDriver.OfflineFilesWatcher
{
    public static class FileUploadWatcher
    {
        public static IObservable<string> ObserveUploadedFiles(ConnectParams connectParams, string filterRegex, TimeSpan throttle)
        {
            // The pattern is matched ignoring case, so an upper-case extension such as .MP4 still
            // passes.
            Regex filter = new Regex(filterRegex, RegexOptions.IgnoreCase);
            IObservable<FileChangedEvent> fileNamesSource = ObserveFilesChanges(CreateSource(connectParams), throttle, filter);
            return fileNamesSource.Select(fileChangeEvent => fileChangeEvent.FullPath);
        }

        private static IObservable<FileChangedEvent> ObserveFilesChanges(IObservable<IEnumerable<FileChangedEvent>> folderChangesSource, TimeSpan throttle, Regex fileTypeRegex)
        {
            // The set is created once, when the observable is built, not per subscription. A
            // resubscription, such as the Retry in OfflineUnit, therefore keeps remembering files
            // that were already reported.
            HashSet<string> alreadySentFiles = new HashSet<string>();
            // Each tick subscribes to the folder source anew. The listing is taken inside
            // Observable.Create, so every tick yields a fresh snapshot rather than a cached one.
            IObservable<IEnumerable<FileChangedEvent>> throttledSource = Observable
                .Interval(TimeSpan.FromSeconds(10), NewThreadScheduler.Default)
                .SelectMany(_ => folderChangesSource);

            // Zip subscribes twice and pairs the n-th listing of one subscription with the
            // (n+1)-th of the other. Each pair is therefore two listings taken about one tick
            // apart, and nothing is emitted before the second tick.
            return throttledSource
                .Zip(throttledSource.Skip(1), (prev, cur) =>
                {
                    var curList = cur.ToList();
                    IObservable<FileChangedEvent> prevChanges = prev.ToObservable();
                    IObservable<FileChangedEvent> curChanges = curList.ToObservable();

                    // Pruning to the paths in the newest listing keeps the set from growing with
                    // deleted files. It also lets a file re-created at the same path be reported
                    // again.
                    alreadySentFiles.IntersectWith(curList.Select(fileEvent => fileEvent.FullPath));

                    // A path found in only one listing has a single event, so its inner Zip yields
                    // nothing and the file waits for the next pair. A pair passes only if the size
                    // is unchanged and above zero. For example, 100 then 250 bytes is dropped as
                    // still growing, 250 then 250 passes, and 0 then 0 is dropped, which also
                    // covers files whose length could not be read.
                    return prevChanges
                        .Merge(curChanges)
                        .GroupBy(fileEvent => fileEvent.FullPath)
                        .Where(fileUpdates => fileTypeRegex.IsMatch(fileUpdates.Key) && !alreadySentFiles.Contains(fileUpdates.Key))
                        .SelectMany(fileEvents => 
                            fileEvents
                                .Zip(fileEvents.Skip(1), (prevEvent, curEvent) =>
                                    new FileChangedEvent(prevEvent.FullPath, curEvent.FileSize, curEvent.FileSize != prevEvent.FileSize))
                                .Where(fileUpdate => !fileUpdate.FileSizeChanged && fileUpdate.FileSize > 0));
                })
                .Merge()
                .Where(uploadedFile =>
                {
                    bool uploadFinished = false;
                    try
                    {
                        FileInfo f = new FileInfo(uploadedFile.FullPath);
                        // Opening without sharing fails while another process holds the file, and that
                        // failure is treated as an upload still in progress.
                        f.Open(FileMode.Open, FileAccess.Read, FileShare.None).Dispose();
                        uploadFinished = true;
                    }
                    catch (Exception)
                    {

                    }
                    // Any exception from the open rejects the file for this pair, not only a
                    // sharing conflict. Only files that pass are added to the set by the following
                    // Do, so a rejected file is checked again with the next pair.
                    return uploadFinished;
                })
                .Do(fileEvent => alreadySentFiles.Add(fileEvent.FullPath));
        }

        #region Sources
        /// <summary>
        /// The model name is checked on each subscription, ignoring case. Only the network share
        /// type has a source; any other name raises NotImplementedException.
        /// </summary>
        private static IObservable<IEnumerable<FileChangedEvent>> CreateSource(ConnectParams connectParams)
        {
            return Observable.Create<IEnumerable<FileChangedEvent>>(sourceObserver =>
            {
                IObservable<IEnumerable<FileChangedEvent>> source;
                if (String.Equals(connectParams.ModelName, OfflineHelpers.TargetTypeNetworkShare, StringComparison.CurrentCultureIgnoreCase))
                {
                    source = CreateWindowsFolderSource(connectParams);
                }
                else
                {
                    throw new NotImplementedException(String.Format("{0} support is not implemented.", connectParams.ModelName));
                }

                // Only OnNext and OnCompleted are forwarded. Errors from the folder listing escape the subscribe
                // call rather than travelling as OnError.
                return source.Subscribe(sourceObserver.OnNext, sourceObserver.OnCompleted);
            });
        }

        private static IObservable<IEnumerable<FileChangedEvent>> CreateWindowsFolderSource(ConnectParams connectParams)
        {
            return Observable.Create<IEnumerable<FileChangedEvent>>(filesStateObserver =>
            {
                // Directory.GetFiles and ToList run before Observable.Return is called. The
                // listing and every length read happen during subscription, and the single emitted
                // list is complete, followed by completion. Only files directly in the path are
                // listed, without recursing.
                return Observable
                    .Return(
                        Directory.GetFiles(connectParams.Path, "*.*")
                        .Select(file =>
                        {
                            // A file removed between the listing and this lookup throws
                            // FileNotFoundException and gets length zero, which the size check
                            // later rejects. Other IO errors are not caught here.
                            long len = 0;
                            try
                            {
                                FileInfo fInfo = new FileInfo(file);
                                len = fInfo.Length;
                            }
                            catch (FileNotFoundException)
                            {

                            }
                            return new FileChangedEvent(file, len);
                        })
                        .ToList())
                    .Subscribe(filesStateObserver.OnNext, filesStateObserver.OnCompleted);
            });
        }
        #endregion
    }
}
