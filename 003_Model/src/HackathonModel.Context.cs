/*
 * Entity Framework object context for the "HackathonEntities" container: it exposes the Point
 * entity set, adds new points to it, and calls the imported function FindPointAroundMe. Each
 * constructor differs only in how the connection is supplied, and each turns on lazy loading.
 * Points are reached through a set that is created on first use and then reused. The function
 * wrappers turn nullable arguments into typed parameters and return the Point rows the function
 * yields.
 */
namespace Model {
    using System;
    using System.Data.Objects;
    using System.Data.EntityClient;
    
    public class HackathonEntities : ObjectContext {
        /// <summary>
        /// Uses the connection string named HackathonEntities from application configuration rather
        /// than an explicit string.
        /// </summary>
        public HackathonEntities()
            : base("name=HackathonEntities", "HackathonEntities") {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        public HackathonEntities(string connectionString)
            : base(connectionString, "HackathonEntities") {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
    
        public HackathonEntities(EntityConnection connection)
            : base(connection, "HackathonEntities") {
            this.ContextOptions.LazyLoadingEnabled = true;
        }
        /// <summary>
        /// Backing field for Points; stays null until the property is first read.
        /// </summary>
        private ObjectSet<Point> _Points;
        public ObjectSet<Point> Points {
            get {
                // Creates the set once per context, so later reads of Points return the same
                // instance.
                if ((_Points == null)) {
                    _Points = base.CreateObjectSet<Point>("Points");
                }
                return _Points;
            }
        }
    	/// <summary>
    	/// Marks the point as added under the "Points" set; it reaches the store only when the
    	/// context saves changes.
    	/// </summary>
    	public void AddToPoints(Point point) {
            base.AddObject("Points", point);
        }
        public ObjectResult<Point> FindPointAroundMe(Nullable<double> lat, Nullable<double> @long, Nullable<int> distance) {
            ObjectParameter latParameter;
            if ((lat.HasValue == true)) {
                latParameter = new ObjectParameter("lat", lat);
            }
            else {
                // A null argument still yields a parameter declared by type only, so the function
                // always receives all three parameters, with this one valueless.
                latParameter = new ObjectParameter("lat", typeof(double));
            }
            ObjectParameter longParameter;
            if ((@long.HasValue == true)) {
                longParameter = new ObjectParameter("long", @long);
            }
            else {
                longParameter = new ObjectParameter("long", typeof(double));
            }
            ObjectParameter distanceParameter;
            if ((distance.HasValue == true)) {
                distanceParameter = new ObjectParameter("distance", distance);
            }
            else {
                distanceParameter = new ObjectParameter("distance", typeof(int));
            }
            return base.ExecuteFunction<Point>("FindPointAroundMe", latParameter, longParameter, distanceParameter);
        }
        /// <summary>
        /// Same as the overload above, but mergeOption decides how returned Points combine with
        /// entities this context already tracks.
        /// </summary>
        public ObjectResult<Point> FindPointAroundMe(Nullable<double> lat, Nullable<double> @long, Nullable<int> distance, MergeOption mergeOption) {
            ObjectParameter latParameter;
            if ((lat.HasValue == true)) {
                latParameter = new ObjectParameter("lat", lat);
            }
            else {
                latParameter = new ObjectParameter("lat", typeof(double));
            }
            ObjectParameter longParameter;
            if ((@long.HasValue == true)) {
                longParameter = new ObjectParameter("long", @long);
            }
            else {
                longParameter = new ObjectParameter("long", typeof(double));
            }
            ObjectParameter distanceParameter;
            if ((distance.HasValue == true)) {
                distanceParameter = new ObjectParameter("distance", distance);
            }
            else {
                distanceParameter = new ObjectParameter("distance", typeof(int));
            }
            return base.ExecuteFunction<Point>("FindPointAroundMe", mergeOption, latParameter, longParameter, distanceParameter);
        }
    }
}
