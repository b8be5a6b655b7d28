namespace Lantedor.Platform.Maps.Logic.Cluster
{
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Geometry;
    using Lantedor.Mapping.Interface;
    using Lantedor.Platform.Interfaces.Maps;
    using Lantedor.Platform.Maps.MapObjects;
    using Lantedor.Synergis.Configuration.ApplicationSettings;
    using Lantedor.Synergis.Configuration.Sections;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// This class is an implementation of the DBSCAN clustering algorithm.
    /// In order to simplify the process of scanning neighborhood each object in the view will be associated to a box where
    /// clustering algorithm will be performed.
    /// </summary>
    public static class ClusteringHandler
    {
        #region Fields
        /// <summary>
        /// The maximum allowed density while clustering items.
        /// </summary>
        public const int MaxDensity = 1000;

        /// <summary>
        /// Density used by the merge passes: any two existing clusters whose pixel centers are
        /// close enough merge into one.
        /// </summary>
        private const int ClusterMergeDensity = 2;
        private const int ClusterMergeEpsilon = 40;

        private static readonly ILogger m_logger = GlobalLogManager.GetClassLogger(typeof(ClusteringHandler));
        /// <summary>
        /// Stays true when there is no UI configuration, so clustering is then gated only by the
        /// feature check and the object count.
        /// </summary>
        private static readonly bool m_enabledInConfig = true;
        #endregion

        #region Properties
        public static int Density { get; private set; }

        public static int Epsilon { get; private set; }

        /// <summary>
        /// Gets or sets the minimum number of objects required inside a cluster for it to be visible.
        /// </summary>
        public static int MinObjectCount { get; set; }

        /// <summary>
        /// Gets or sets the distance in geocoordinates between the view's TopLeft and BottomRight point that determines if clusters will be visible or not.
        /// </summary>
        public static double ClusterViewDistanceGeoLimit { get; set; }
        #endregion

        #region Constructor
        static ClusteringHandler()
        {
            if (ApplicationConfigurationBase.GetCurrentConfiguration() is UiApplicationConfigurationBase uiConfig)
            {
                MapsSection mapSection = uiConfig.Maps;

                m_enabledInConfig = mapSection.EnableClustering;
                // A configured density of 0 or 1 becomes 3, and 2 or more is kept. The upper bound
                // of MaxDensity is applied later, in the core pass.
                Density = mapSection.ClusterDensity < ClusterMergeDensity ? ClusterMergeDensity + 1 : mapSection.ClusterDensity;
                MinObjectCount = mapSection.ClusterMinObjectCount;
                ClusterViewDistanceGeoLimit = mapSection.ClusterViewDistanceGeoLimit;
            }
            else
            {
                // Fallback without a UI configuration: density 3, at least 3 clusterable objects,
                // and clusters shown once the view spans more than 0.001 degrees of longitude.
                Density = ClusterMergeDensity + 1;
                MinObjectCount = ClusterMergeDensity + 1;
                ClusterViewDistanceGeoLimit = 0.001;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Clusterize the items using the DBSCAN algorithm.
        /// It calls this static method to manage the UI specific code.
        /// </summary>
        /// <param name="dispatcher">The UI dispatcher.</param>
        /// <param name="extMapObjects">The items that needs to be clusterized.</param>
        /// <param name="mapEngine">The <see cref="IMapEngine"/>.</param>
        /// <param name="cancellationToken">Token used to cancel the operation.</param>
        /// <returns>List of items after the clustering operation.</returns>
        public static async Task<IEnumerable<IMapObject>> Clusterize(Dispatcher dispatcher, IEnumerable<IMapObject> extMapObjects, IMapEngine mapEngine, CancellationToken cancellationToken)
        {
            // With no engine, or when zoomed in past the limit, the input is returned untouched.
            // No feature or count check is made in that case.
            if (!AreClustersVisible(mapEngine))
            {
                // Clusters are not displayed.
                return extMapObjects;
            }

            // Initial clustering pass
            IEnumerable<IMapObject> resultList = await Clusterize(dispatcher, extMapObjects, mapEngine, cancellationToken, false);
            // Take all pre-existing clusters and re-cluster them together
            int previousCount = 1;
            // previousCount starts above currentCount so the merge loop runs at least once.
            int currentCount = 0;

            // Taken before the merge passes, which only ever see clusters. This keeps single
            // markers and non-clusterable objects from the first pass.
            List<IMapObject> nonClusterItems = resultList.Where(x => !(x is MOCluster)).ToList();
            // NOTE: This algorithm can be quite slow in certain circumstances. For example, if the density if really high compared to the cluster size
            // New clusters will be created every time and we'll basically recluster forever with the same result.
            // To improve this we'll be stopping when the number of clusters stays the same between 2 iterations, this indicates that there is not enough
            // clusters to group together.
            while (previousCount > currentCount)
            {
                // Lazy query over the current resultList. It is enumerated twice, both times
                // before resultList is reassigned.
                IEnumerable<IMapObject> itemsToCluster = resultList.Where(x => x is MOCluster);
                previousCount = itemsToCluster.Count();
                resultList = await Clusterize(dispatcher, itemsToCluster, mapEngine, cancellationToken, true);
                currentCount = resultList.Count();
            }

            // Merged clusters are appended after the individual markers.
            nonClusterItems.AddRange(resultList);
            // A cancelled inner pass returns an empty list, so the caller gets nothing rather than
            // a partial result.
            if (cancellationToken.IsCancellationRequested)
            {
                // Stop process because there is more work to do.
                return new List<IMapObject>();
            }
            return nonClusterItems;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Checks whether clusters should be visible or not.
        /// </summary>
        /// <param name="mapEngine">The map engine.</param>
        /// <returns>True if clusters should be visible, False otherwise.</returns>
        private static bool AreClustersVisible(IMapEngine mapEngine)
        {
            if (mapEngine == null)
            {
                return false;
            }

            if (mapEngine.IsGeoLocalized)
            {
                LatLngRectangle bounds = mapEngine.GetLatLngBounds();
                // Only the longitude span is compared. Maps that are not geolocalized always allow
                // clusters.
                return bounds.BottomRight.Longitude - bounds.TopLeft.Longitude > ClusterViewDistanceGeoLimit;
            }

            return true;
        }

        /// <summary>
        /// Core part of the clustering logic.
        /// Evaluation and placing the items in appropriate boxes.
        /// </summary>
        /// <param name="dispatcher">The UI dispatcher.</param>
        /// <param name="extMapObjects">The items that needs to be clusterized.</param>
        /// <param name="mapEngine">The <see cref="IMapEngine"/></param>
        /// <param name="cancellationToken">Token used to cancel the operation.</param>
        /// <param name="isClusteringClusters">True when we are trying to cluster clusters.</param>
        /// <returns>List of items after the clustering operation.</returns>
        private static async Task<IEnumerable<IMapObject>> Clusterize(Dispatcher dispatcher, IEnumerable<IMapObject> extMapObjects, IMapEngine mapEngine, CancellationToken cancellationToken, bool isClusteringClusters)
        {
            List<IMapObject> mapObjects = extMapObjects.ToList();
            // Merge passes bypass the config, feature and minimum-count checks; only the first
            // pass applies them.
            if (mapEngine == null || (!isClusteringClusters && !EvaluateVisibility(mapObjects)))
            {
                return mapObjects;
            }

            Size mapControlSize = mapEngine.GetMapControlSize();
            LatLngRectangle mapControlBounds = mapEngine.GetLatLngBounds();
            // A zero size would make epsilon zero and leave the box grid empty.
            if (mapControlSize.Height <= 0 || mapControlSize.Width <= 0)
            {
                // If map engine does not declare a valid (width , height ) then no clustering shall be performed.
                return mapObjects;
            }

            List<IMapObject> result = new List<IMapObject>();
            // define clustering parameters.
            var density = isClusteringClusters ? ClusterMergeDensity : Density > MaxDensity ? MaxDensity : Density;

            // The box side equals epsilon in pixels. Neighbours are searched only in the 3x3 boxes
            // around an item, so any point within epsilon lies in one of them.
            sbyte boxCount = 20;
            double epsilon = 40;

            m_logger.TraceDebug("Clusterize with this setup: Map control Size = ({0},{1}); BoxCount = {2}",
                mapControlSize.Width,
                mapControlSize.Height,
                boxCount);

            m_logger.TraceDebug("Clustering {0} items", mapObjects.Count);

            sbyte totalColumns;
            sbyte totalLines;
            double latScans;
            double lonScans;

            //We want to create boxes that are as much as square possible to better the performance of DBScanner
            //Regarding boxCount, boxCount tries to conserve more or less equal number of boxes regarding the ratio between
            //width and height of MapControl.
            if (mapControlSize.Width > mapControlSize.Height)
            {
                // Math.Ceiling will add up to 1 box for latScans or lonScans remainder.
                //  maximum upper boxes = boxCount - 1.
                if (isClusteringClusters)
                {
                    // Merge passes keep epsilon at 40 px and derive the box count from it instead.
                    // Example: a width of 1000 gives 25 columns. Convert.ToSByte throws
                    // OverflowException above 127 boxes.
                    boxCount = Convert.ToSByte(Math.Ceiling(mapControlSize.Width / epsilon));
                }
                else
                {
                    // Core pass: 20 boxes along the longer side. Example: a 1600x900 control gives
                    // an epsilon of 80 px and ceil(900/80) = 12 lines.
                    epsilon = mapControlSize.Width / boxCount;
                }

                lonScans = boxCount;
                // Left fractional (11.25 in that example) so that a box height in degrees maps to
                // about epsilon pixels. The last line of boxes then extends past the bottom of the
                // view.
                latScans = mapControlSize.Height / epsilon;

                // Note on total rows & columns names: 
                // TotalRows = latScans = Preprocessing.Length
                // TotalColumns = lonScans = Preprocessing[x].Length
                totalColumns = boxCount;
                totalLines = Convert.ToSByte(Math.Ceiling(mapControlSize.Height / epsilon));
            }
            else
            {
                if (isClusteringClusters)
                {
                    boxCount = Convert.ToSByte(Math.Ceiling(mapControlSize.Width / epsilon));
                }
                else
                {
                    // Portrait layout: 20 lines along the height. Example: a 600x1000 control
                    // gives an epsilon of 50 px and ceil(600/50) = 12 columns.
                    epsilon = mapControlSize.Height / boxCount;
                }

                latScans = boxCount;
                lonScans = mapControlSize.Width / epsilon;

                // Note on total rows & columns names: 
                // TotalRows = latScans = Preprocessing.Length
                // TotalColumns = lonScans = Preprocessing[x].Length
                totalLines = boxCount;
                totalColumns = Convert.ToSByte(Math.Ceiling(mapControlSize.Width / epsilon));
            }

            m_logger.TraceDebug("Gives this matrix of boxes: ({0},{1})", totalColumns, totalLines);

            // Calculating boxes
            Box[,] bboxes = new Box[totalLines, totalColumns];

            List<Item> itemsWithCoords = new List<Item>();      // Stripped clusterizable map objects.

            // The view span in degrees is divided by the fractional scan counts, so each box
            // covers roughly epsilon pixels on screen.
            double mapControlWidth = mapControlBounds.BottomRight.Longitude - mapControlBounds.TopLeft.Longitude;
            double mapControlHeight = mapControlBounds.TopLeft.Latitude - mapControlBounds.BottomRight.Latitude;
            double latBoxHeight = mapControlHeight / latScans;
            double lonBoxWidth = mapControlWidth / lonScans;

            for (int i = 0; i < totalLines; i++)
            {
                for (int j = 0; j < totalColumns; j++)
                {
                    // Line i steps down from the top latitude, and column j steps east from the
                    // west longitude.
                    Coordinate topLeft = new Coordinate(mapControlBounds.TopLeft.Latitude - (latBoxHeight * i), mapControlBounds.TopLeft.Longitude + (lonBoxWidth * j));
                    Coordinate bottomRight = new Coordinate(topLeft.Latitude - latBoxHeight, topLeft.Longitude + lonBoxWidth);
                    var bb = new BoundingBox(topLeft, bottomRight);
                    bboxes[i, j] = new Box { BoundingBox = bb, Items = new List<Item>() };
                }
            }

            Dictionary<IMapObject, Point?> positionsDict = new Dictionary<IMapObject, Point?>();
            // Pixel conversion is done in one batch on the dispatcher, not per object.
            // Dictionary.Add throws if the same object appears twice in the input.
            Action action = () =>
            {
                foreach (IMapObject mo in mapObjects)
                {
                    positionsDict.Add(mo, mapEngine.CoordinateToPixel(new Coordinate(mo.Latitude, mo.Longitude)));
                }
            };

            // Runs inline when already on the UI thread, instead of dispatching to itself.
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                await dispatcher.InvokeAsync(action);
            }

            foreach (IMapObject mapObject in mapObjects)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    // Stop process because there is more work to do.
                    return new List<IMapObject>();
                }

                // Check if each item is clusterizable or not.
                if (mapObject.IsClusterable)
                {
                    // In the first pass, existing clusters pass through as they are; only the
                    // merge passes combine them.
                    if (mapObject is MOCluster && !isClusteringClusters)
                    {
                        // If when we are not clustering cluster we need to filter clusters that are already there.
                        result.Add(mapObject);
                    }
                    else
                    {
                        sbyte line;
                        sbyte column;
                        // Objects whose extent lies outside the view are left out of the result
                        // altogether.
                        if (BoxFromMapObject(mapObject, mapControlBounds, lonBoxWidth, latBoxHeight, totalColumns, totalLines, out line, out column))
                        {
                            var item = new Item(mapObject, positionsDict[mapObject], line, column);
                            bboxes[line, column].Items.Add(item);
                            itemsWithCoords.Add(item);
                        }
                    }
                }
                else
                {
                    result.Add(mapObject);
                }
            }

            // Mapping items into their respective boxes and setting up a custom id in order to facilitate indexing.
            Item[] clusterableItems = new Item[itemsWithCoords.Count];
            // MatchingId equals the item's index in clusterableItems. GetItemsFromMatchingIds
            // relies on that to look items up by id.
            ushort matchItemId = 0;

            foreach (Item item in itemsWithCoords)
            {
                item.MatchingId = matchItemId;
                clusterableItems[matchItemId] = item;
                matchItemId++;
            }

            // Distances are compared squared to avoid square roots. Example: an epsilon of 80 px
            // becomes 6400.
            epsilon = epsilon * epsilon;    // We're using using a simplified euclidean distance, so we need to square epsilon.

            Stopwatch sw = new Stopwatch();
            sw.Start();

            // Applying DBScanner.
            foreach (Item itemInBox in clusterableItems)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    // Stop process because there is more work to do.
                    return new List<IMapObject>();
                }

                // Only the item's own box and up to eight adjacent boxes are searched.
                IEnumerable<Box> nearBoxes = GetNearBoxes(itemInBox, bboxes, totalLines, totalColumns);
                foreach (Box nearBox in nearBoxes)
                {
                    // Neighbour lists are capped near MaxDensity to bound the work per item.
                    if (itemInBox.ItemsInRange.Count >= (MaxDensity - 1))
                    {
                        // Already reached density count for current item, no need to search within remaining boxes.
                        break;
                    }

                    foreach (Item itemInNearBox in nearBox.Items)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            // Stop process because there is more work to do.
                            return new List<IMapObject>();
                        }

                        // An evaluated item already recorded its mutual pairs with this one, so
                        // skipping it avoids duplicate ids in both lists.
                        if (!itemInNearBox.IsEvaluated && (itemInBox.MatchingId != itemInNearBox.MatchingId))
                        {
                            // If if not evaluated and is not a direct compare on itself.
                            var itemDistance = (itemInBox.Coordinates.X - itemInNearBox.Coordinates.X) * (itemInBox.Coordinates.X - itemInNearBox.Coordinates.X); // X1-X2
                            itemDistance += (itemInBox.Coordinates.Y - itemInNearBox.Coordinates.Y) * (itemInBox.Coordinates.Y - itemInNearBox.Coordinates.Y); // + Y1-Y2
                            if (itemDistance <= epsilon)
                            {
                                if (itemInBox.ItemsInRange.Count >= (MaxDensity - 1) || itemInNearBox.ItemsInRange.Count > (MaxDensity - 1))
                                {
                                    // Note: We're checking < 999 because itemInNearBox do not have itemInBox in its range for now. 
                                    // If it is the 999th item, it would not stop after this iteration abd boxes would merge.
                                    // Correcting this would imply looping again thus degrading performance.
                                    break;
                                }
                                // Add mutual neighborhood
                                itemInBox.ItemsInRange.Add(itemInNearBox.MatchingId);
                                itemInNearBox.ItemsInRange.Add(itemInBox.MatchingId);
                            }
                        }
                    }
                }

                // Set after the scan so that later items skip this one and each pair is tested
                // only once.
                itemInBox.IsEvaluated = true;
            }

            sw.Stop();
            m_logger.TracePerformance("Indexing items took {0} ms", sw.ElapsedMilliseconds);

            if (cancellationToken.IsCancellationRequested)
            {
                // Stop process because there is more work to do.
                return new List<IMapObject>();
            }

            // Perform clustering with indexed items.
            result.AddRange(ClusterizeItems(clusterableItems, density));

            m_logger.TraceDebug("Resulting in {0} items with {1} clusters",
                result.Count, result.Count(x => x is MOCluster));

            return result;
        }

        /// <summary>
        /// Determines whenever or not the map should try to clusterize the items.
        /// Items are clusterized when the number of <see cref="IMapObject"/> reaches a set threshold and if the
        /// subscription allows the clustering feature.
        /// </summary>
        /// <param name="extMapObjects">The items to evaluate.</param>
        /// <returns>True when the conditions are fulfilled.</returns>
        private static bool EvaluateVisibility(IEnumerable<IMapObject> extMapObjects)
        {
            if (!m_enabledInConfig)
            {
                return false;
            }

            if (extMapObjects == null)
            {
                return false;
            }

            // Feature availability is checked on every first pass, so the result can change
            // between calls.
            if (!FeatureAvailabilityManager.Instance.IsAvailable("39889E92-6622-44E2-B08D-3D7C3FC50D03"))
            {
                return false;
            }

            var count = extMapObjects.Count(
                extMapObject => extMapObject.IsClusterable);

            // Only clusterable objects count toward the minimum.
            return count >= MinObjectCount;
        }

        /// <summary>
        /// Adds an item to a cluster, flattening the hierarchy if needed.
        /// </summary>
        /// <param name="cluster">The cluster in which we want to add the item.</param>
        /// <param name="item">The item to add.</param>
        private static void AddItem(MOCluster cluster, Item item)
        {
            // Merged clusters hold the original markers rather than nested clusters. Bounds and
            // counts therefore reflect the markers.
            if (item.MapObject is MOCluster)
            {
                // Flatten the hierarchy.
                MOCluster innerCluster = item.MapObject as MOCluster;
                cluster.Items.AddRange(innerCluster.Items);
            }
            else
            {
                cluster.Items.Add(item.MapObject);
            }
        }

        /// <summary>
        /// Determine relative box position of a <see cref="IMapObject"/>.
        /// </summary>
        /// <param name="mapObject">The item to be tested.</param>
        /// <param name="currentView">The current view.</param>
        /// <param name="boxWidth">Width of each box.</param>
        /// <param name="boxHeight">Height of each box.</param>
        /// <param name="totalColumns">Total box columns in the whole map control.</param>
        /// <param name="totalLines">Total box lines in the whole map control.</param>
        /// <param name="line">Item's line.</param>
        /// <param name="column">Item's Column.</param>
        /// <returns>True if item is within a box false if it is not.</returns>
        private static bool BoxFromMapObject(IMapObject mapObject, LatLngRectangle currentView, double boxWidth, double boxHeight,
            sbyte totalColumns, sbyte totalLines, out sbyte line, out sbyte column)
        {
            line = 0;
            column = 0;

            var relativeHeight = mapObject.RelativeHeight;
            var relativeWidth = mapObject.RelativeWidth;

            Coordinate topLeft = new Coordinate(mapObject.Latitude, mapObject.Longitude);
            Coordinate bottomRight = new Coordinate(mapObject.Latitude, mapObject.Longitude);

            // NaN means the object has no extent and is treated as a point.
            if (!double.IsNaN(relativeHeight))
            {
                topLeft.Latitude += relativeHeight / 2;
                bottomRight.Latitude -= relativeHeight / 2;
            }

            if (!double.IsNaN(relativeWidth))
            {
                topLeft.Longitude -= relativeWidth / 2;
                bottomRight.Longitude += relativeWidth / 2;
            }

            LatLngRectangle mapRectangle = new LatLngRectangle(topLeft, bottomRight);

            // The object's extent is tested, so an object only partly in view is still clustered.
            if (!currentView.IntersectWith(mapRectangle))
            {
                // If items aren't inside of current map rectangle, no need to evaluate.
                return false;
            }

            // Use absolute value of currentView and coordinate to obtain distance to topLeft of mapControl.
            // Divide by box width and height to obtain relative coordinate. coordinate is double, need to cast to an int.
            line = (sbyte)Math.Min((topLeft.Latitude - currentView.BottomRight.Latitude) / boxHeight, totalLines - 1);
            column = (sbyte)Math.Min((bottomRight.Longitude - currentView.TopLeft.Longitude) / boxWidth, totalColumns - 1);
            // Math.Min clamps the far edges. Objects overlapping the near edges can give negative
            // indices, which are clamped to 0 here.
            if (line < 0)
            {
                line = 0;
            }

            if (column < 0)
            {
                column = 0;
            }

            return true;
        }

        /// <summary>
        /// Calculates the items bounding <see cref="MOCluster.ItemsBounding"/> of a <see cref="MOCluster"/>.
        /// </summary>
        /// <param name="cluster">The cluster to evaluate.</param>
        private static void CalculateItemsBounding(MOCluster cluster)
        {
            // Max and Min throw on an empty list. Only clusters with at least density items reach
            // this call.
            double northLatBounds = cluster.Items.Select(k => k.Latitude).Max();
            double southLatBounds = cluster.Items.Select(k => k.Latitude).Min();
            double westLonBounds = cluster.Items.Select(k => k.Longitude).Min();
            double eastLonBounds = cluster.Items.Select(k => k.Longitude).Max();

            // Specify object bounds.
            cluster.ItemsBounding = new LatLngRectangle(northLatBounds, westLonBounds, southLatBounds, eastLonBounds);

            // Place cluster icon in middle of bounding box by updating its latitude and longitude.
            cluster.Latitude = (southLatBounds - northLatBounds) / 2 + northLatBounds;
            cluster.Longitude = (eastLonBounds - westLonBounds) / 2 + westLonBounds;
        }

        /// <summary>
        /// Determines all the neighbor boxes for a given <see cref="Item"/>.
        /// </summary>
        /// <param name="item">The <see cref="Item"/>.</param>
        /// <param name="bboxes">The array of <see cref="Box"/>.</param>
        /// <param name="totalLines">The total lines in the boxes matrix.</param>
        /// <param name="totalColumns">The total columns in the boxes matrix.</param>
        /// <returns>List of neighbor boxes.</returns>
        private static IEnumerable<Box> GetNearBoxes(Item item, Box[,] bboxes, int totalLines, int totalColumns)
        {
            // At most nine boxes: the item's own box plus its neighbours, clipped at the grid
            // edges.
            var result = new List<Box> { bboxes[item.Line, item.Column] };

            bool topExist = false, bottomExist = false, rightExist = false, leftExist = false;

            if (item.Line >= 1)
            {
                result.Add(bboxes[item.Line - 1, item.Column]);
                topExist = true;
            }

            if (item.Line < (totalLines - 1))
            {
                result.Add(bboxes[item.Line + 1, item.Column]);
                bottomExist = true;
            }

            if (item.Column >= 1)
            {
                result.Add(bboxes[item.Line, item.Column - 1]);
                leftExist = true;
            }

            if (item.Column < (totalColumns - 1))
            {
                result.Add(bboxes[item.Line, item.Column + 1]);
                rightExist = true;
            }

            if (topExist && leftExist)
            {
                result.Add(bboxes[item.Line - 1, item.Column - 1]);
            }

            if (topExist && rightExist)
            {
                result.Add(bboxes[item.Line - 1, item.Column + 1]);
            }

            if (bottomExist && leftExist)
            {
                result.Add(bboxes[item.Line + 1, item.Column - 1]);
            }

            if (bottomExist && rightExist)
            {
                result.Add(bboxes[item.Line + 1, item.Column + 1]);
            }

            return result;
        }

        /// <summary>
        /// Clusterize given map objects using DBSCAN algorithm.
        /// </summary>
        /// <param name="items">The items we want to clusterize.</param>
        /// <param name="density">The required minimum density to form a cluster.</param>
        /// <returns>List of items after the clustering operation.</returns>
        private static IEnumerable<IMapObject> ClusterizeItems(Item[] items, int density)
        {
            List<IMapObject> result = new List<IMapObject>();
            List<Item> outliers = new List<Item>();

            Stopwatch sw = new Stopwatch();
            sw.Start();
            foreach (Item item in items)
            {
                if (item.Status == Status.Unknown)
                {
                    var itemsInRange = item.GetItemsInRange();
                    // The +1 counts the item itself. With a density of 3, an item needs 2
                    // neighbours to be a core point.
                    if (itemsInRange.Count() + 1 < density)
                    {
                        item.Status = Status.Outlier;
                        outliers.Add(item);
                    }
                    else
                    {
                        item.Status = Status.CorePoint;
                        MOCluster cluster = new MOCluster();

                        var matchingItems = GetItemsFromMatchingIds(itemsInRange, items).ToList();
                        ExpandCluster(item, matchingItems, items, cluster, density);

                        if (cluster.Items.Count < density)
                        {
                            // When expanding merged other items that are part of another cluster, this cluster is not valid anymore.
                            result.AddRange(cluster.Items);
                        }
                        else
                        {
                            CalculateItemsBounding(cluster);
                            result.Add(cluster);
                        }
                    }
                }
            }

            sw.Stop();
            m_logger.TracePerformance("Clustering items took {0} ms", sw.ElapsedMilliseconds);

            // Outliers later absorbed into a cluster are now CorePoint, so this filter keeps them
            // from appearing twice.
            result.AddRange(outliers.Where(x => x.Status == Status.Outlier).Select(x => x.MapObject));
            return result.ToList();
        }

        /// <summary>
        /// Get items matching given ids.
        /// </summary>
        /// <param name="neighborItemsIds">The ids to search for.</param>
        /// <param name="items">The items to match with.</param>
        /// <returns>List of matching items.</returns>
        private static IEnumerable<Item> GetItemsFromMatchingIds(IEnumerable<int> neighborItemsIds, Item[] items)
        {
            // Ids are positions in items, which holds because MatchingId was assigned as the array
            // index.
            foreach (int id in neighborItemsIds)
            {
                yield return items[id];
            }
        }

        /// <summary>
        /// Expand a cluster by adding in the cluster all of the clusterizable map objects that follows the density and epsilon criteria.
        /// </summary>
        /// <param name="item">The candidate item, sort of ID 0 of our cluster.</param>
        /// <param name="neighborItems">List of <see cref="Item"/> that can potentially be in the cluster.</param>
        /// <param name="items">List of all <see cref="Item"/> that will be clustered.</param>
        /// <param name="cluster">The resulting cluster.</param>
        /// <param name="density">The minimal density required for a region to be part of the cluster.</param>
        private static void ExpandCluster(Item item, IEnumerable<Item> neighborItems, Item[] items, MOCluster cluster, int density)
        {
            // The seed goes in first. Expansion claims only Unknown or Outlier items, so an item
            // already in a cluster is not added again.
            AddItem(cluster, item);
            Queue<Item> toEvaluate = new Queue<Item>(neighborItems);

            while (toEvaluate.Count > 0)
            {
                Item neighborItem = toEvaluate.Dequeue();
                if (neighborItem.Status == Status.Unknown || neighborItem.Status == Status.Outlier)
                {
                    neighborItem.Status = Status.CorePoint;
                    AddItem(cluster, neighborItem);
                    var itemsInRange = neighborItem.GetItemsInRange();
                    if (itemsInRange.Count() + 1 >= density)
                    {
                        foreach (Item matchingItem in GetItemsFromMatchingIds(itemsInRange, items))
                        {
                            toEvaluate.Enqueue(matchingItem);
                        }
                    }
                }
            }
        }
        #endregion

        #region Helper classes
        /// <summary>
        /// Custom made bounding box wrapper.
        /// </summary>
        private class BoundingBox
        {
            #region Properties
            public Coordinate TopLeft { get; private set; }

            public Coordinate BottomRight { get; private set; }
            #endregion

            #region Constructor
            public BoundingBox(Coordinate topLeft, Coordinate bottomRight)
            {
                this.TopLeft = topLeft;
                this.BottomRight = bottomRight;
            }
            #endregion
        }

        /// <summary>
        /// Custom made box wrapper used for indexing.
        /// </summary>
        private class Box
        {
            public BoundingBox BoundingBox { get; set; }

            public List<Item> Items { get; set; }
        }

        /// <summary>
        /// Custom made indexing structure for the clustering logic.
        /// </summary>
        private class Item
        {
            #region Properties
            public sbyte Column { get; private set; }

            public System.Windows.Point Coordinates { get; private set; }

            public bool IsEvaluated { get; set; }

            public List<int> ItemsInRange { get; }

            public sbyte Line { get; private set; }

            public IMapObject MapObject { get; private set; }

            public int MatchingId { get; set; }

            public Status Status { get; set; }
            #endregion

            #region Constructor
            public Item(IMapObject mapObject, System.Windows.Point? coordinates, sbyte line, sbyte column)
            {
                // A null pixel position leaves Coordinates at (0,0).
                if (coordinates != null)
                {
                    this.Coordinates = (System.Windows.Point)coordinates;
                }

                this.Line = line;
                this.Column = column;
                this.MapObject = mapObject;
                this.Status = Status.Unknown;
                this.ItemsInRange = new List<int>();
            }
            #endregion

            #region Public methods
            /// <summary>
            /// Gets all the neighborhood in range of this item.
            /// </summary>
            /// <returns>A stardard <see cref="IEnumerable{int}"/> of neighborhood id.</returns>
            public IEnumerable<int> GetItemsInRange()
            {
                return ItemsInRange;
            }
            #endregion
        }

        /// <summary>
        /// Evaluation status of the item.
        /// </summary>
        private enum Status : sbyte
        {
            /// <summary>
            /// When the item is not processed.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// When the item can be used to create a cluster.
            /// </summary>
            CorePoint = 1,

            /// <summary>
            /// When the item is too far to be in a cluster.
            /// </summary>
            Outlier = 2
        }
        #endregion
    }
}
