/*
 * Holds the name and id of a dimension type, copied once at construction, and renders them as the
 * id, a tab and the name.
 */
using Autodesk.Revit.DB;

namespace zalrator.SuperDimension.Models
{
    public class DimensionTypeModel
    {
        public DimensionTypeModel(DimensionType element)
        {
            Name = element.Name;
            Id = element.Id;
        }
        public string Name { get; set; }
        public ElementId Id { get; set; }
        public override string ToString()
        {
            return $"{Id} \t{Name}";
        }
    }
}
