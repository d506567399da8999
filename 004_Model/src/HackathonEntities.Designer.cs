using System;
using System.Data.EntityClient;
using System.Data.Objects;

namespace Model
{
    #region Contexts
    
    public class HackathonEntities : ObjectContext
    {
        #region Constructors
    
        /// <summary>
        /// Initializes a new HackathonEntities object using the connection string found in the 'HackathonEntities' section of the application configuration file.
        /// </summary>
        public HackathonEntities() : base("name=HackathonEntities", "HackathonEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new HackathonEntities object.
        /// </summary>
        public HackathonEntities(string connectionString) : base(connectionString, "HackathonEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        /// <summary>
        /// Initialize a new HackathonEntities object.
        /// </summary>
        public HackathonEntities(EntityConnection connection) : base(connection, "HackathonEntities")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion
        #region ObjectSet Properties
    
        public ObjectSet<Point> Points
        {
            get { return _Points  ?? (_Points = CreateObjectSet<Point>("Points")); }
        }
        private ObjectSet<Point> _Points;

        #endregion
        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Points EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToPoints(Point point)
        {
            base.AddObject("Points", point);
        }

        #endregion
        #region Function Imports
        /// <param name="lat">Nullable type Double.</param>
        /// <param name="long">Nullable type Double.</param>
        /// <param name="distance">Nullable type Int32.</param>
        public ObjectResult<Point> FindPointAroundMe(Nullable<double> lat, Nullable<double> @long, Nullable<int> distance)
        {
            ObjectParameter latParameter = lat.HasValue ?
                new ObjectParameter("lat", lat) :
                new ObjectParameter("lat", typeof(double));
    
            ObjectParameter longParameter = @long.HasValue ?
                new ObjectParameter("long", @long) :
                new ObjectParameter("long", typeof(double));
    
            ObjectParameter distanceParameter = distance.HasValue ?
                new ObjectParameter("distance", distance) :
                new ObjectParameter("distance", typeof(int));
    
            return base.ExecuteFunction<Point>("FindPointAroundMe", latParameter, longParameter, distanceParameter);
        }
    
        /// <param name="lat">Nullable type Double.</param>
        /// <param name="long">Nullable type Double.</param>
        /// <param name="distance">Nullable type Int32.</param>
        /// <param name="mergeOption">Constant for merge option enuemration.</param>
        public ObjectResult<Point> FindPointAroundMe(Nullable<double> lat, Nullable<double> @long, Nullable<int> distance, MergeOption mergeOption)
        {
            ObjectParameter latParameter = lat.HasValue ?
                new ObjectParameter("lat", lat) :
                new ObjectParameter("lat", typeof(double));
    
            ObjectParameter longParameter = @long.HasValue ?
                new ObjectParameter("long", @long) :
                new ObjectParameter("long", typeof(double));
    
            ObjectParameter distanceParameter = distance.HasValue ?
                new ObjectParameter("distance", distance) :
                new ObjectParameter("distance", typeof(int));
    
            return base.ExecuteFunction<Point>("FindPointAroundMe", mergeOption, latParameter, longParameter, distanceParameter);
        }

        #endregion
    }

    #endregion
}
