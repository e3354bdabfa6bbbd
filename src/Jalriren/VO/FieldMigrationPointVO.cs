/*
 * Links a segment on a field, given by start and end positions, to a destination field by name and
 * id.
 */
using UnityEngine;

namespace Jalriren.VO
{
    public class FieldMigrationPointVO
    {
        public Vector2 from_start_pos;
        public Vector2 from_end_pos;
        public string to_field_name;
        public int to_field_id;
    }
}
