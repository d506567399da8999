namespace Model {
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    
    [Serializable()]
    [DataContract(IsReference=true)]
    [EdmEntityTypeAttribute(NamespaceName="HackathonModel", Name="Point")]
    public class Point : EntityObject {
        public static Point CreatePoint(int id, string name, double latitude, double longitude) {
            Point point = new Point();
            point.Id = id;
            point.Name = name;
            point.Latitude = latitude;
            point.Longitude = longitude;
            return point;
        }
        private int _Id;
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int Id {
            get {
                return _Id;
            }
            set {
                if ((_Id != value)) {
                    this.ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private string _Name;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string Name {
            get {
                return _Name;
            }
            set {
                this.ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private double _Latitude;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public double Latitude {
            get {
                return _Latitude;
            }
            set {
                this.ReportPropertyChanging("Latitude");
                _Latitude = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Latitude");
            }
        }
        private double _Longitude;
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public double Longitude {
            get {
                return _Longitude;
            }
            set {
                this.ReportPropertyChanging("Longitude");
                _Longitude = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("Longitude");
            }
        }
    }
}
