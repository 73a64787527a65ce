// Stand-in for HOTween's property plug-ins: one tweened field or property of a target, found by name through
// reflection, interpolated for float, Vector3 (also along a PlugVector3Path) and Color.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    internal sealed class PropertyTween
    {
        enum Kind { Float, Vector3, Path, Color }

        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.DeclaredOnly;

        readonly string name;
        readonly PropertyInfo property;
        readonly FieldInfo field;
        readonly Kind kind;
        readonly object end;          // the end value, of the member's type
        readonly Vector3[] pathPoints;
        object start;
        Vector3[] path;               // start value, then the path's points
        float[] pathLengths;          // cumulative length at each point of path
        internal bool broken;         // its getter or setter threw: it is left alone from then on

        PropertyTween(string name, PropertyInfo property, FieldInfo field, Kind kind, object end, Vector3[] pathPoints)
        {
            this.name = name;
            this.property = property;
            this.field = field;
            this.kind = kind;
            this.end = end;
            this.pathPoints = pathPoints;
        }

        /// <summary>Finds the member and checks the value; null (with a warning logged) when it cannot be tweened.</summary>
        internal static PropertyTween Create(object target, string name, object endValue)
        {
            Type targetType = target.GetType();
            PropertyInfo property = null;
            FieldInfo field = null;
            // Public members first (nearest declaration wins), then non-public ones, walking up the type chain.
            foreach (BindingFlags access in new[] { BindingFlags.Public, BindingFlags.NonPublic })
            {
                for (Type t = targetType; t != null && property == null && field == null; t = t.BaseType)
                {
                    PropertyInfo p = t.GetProperty(name, Declared | access);
                    if (p != null && p.GetIndexParameters().Length == 0) { property = p; break; }
                    field = t.GetField(name, Declared | access);
                }
                if (property != null || field != null) break;
            }
            if (property == null && field == null)
            {
                Warn(target, name, "has no field or property of that name");
                return null;
            }
            if (property != null && (!property.CanRead || !property.CanWrite))
            {
                Warn(target, name, "is not a readable and writable property");
                return null;
            }
            if (field != null && (field.IsInitOnly || field.IsLiteral))
            {
                Warn(target, name, "is a read-only field");
                return null;
            }

            Type memberType = property != null ? property.PropertyType : field.FieldType;
            if (!Convert(memberType, endValue, out Kind kind, out object end, out Vector3[] points))
            {
                Warn(target, name, "is a " + memberType.Name + " and cannot be tweened to " +
                    (endValue == null ? "null" : "a " + endValue.GetType().Name));
                return null;
            }
            return new PropertyTween(name, property, field, kind, end, points);
        }

        static bool Convert(Type memberType, object value, out Kind kind, out object end, out Vector3[] points)
        {
            kind = Kind.Float; end = value; points = null;
            if (memberType == typeof(float) && value is float) return true;
            if (memberType == typeof(Vector3) && value is PlugVector3Path plug) { kind = Kind.Path; points = plug.points; return true; }
            if (memberType == typeof(Vector3) && value is Vector3) { kind = Kind.Vector3; return true; }
            if (memberType == typeof(Color) && value is Color) { kind = Kind.Color; return true; }
            return false;
        }

        static void Warn(object target, string name, string problem)
        {
            Engine.Log("HOTween: " + Describe(target) + "." + name + " " + problem + "; it is not tweened.");
        }

        internal static string Describe(object target)
        {
            return target is UnityEngine.Object uo ? "'" + uo.m_name + "' (" + target.GetType().Name + ")"
                : target.GetType().Name;
        }

        object Get(object target) { return property != null ? property.GetValue(target) : field.GetValue(target); }

        void Set(object target, object value)
        {
            if (property != null) property.SetValue(target, value);
            else field.SetValue(target, value);
        }

        /// <summary>Reads the start value (the member's value when the tween starts).</summary>
        internal void Begin(object target)
        {
            object current = Get(target);
            switch (kind)
            {
                case Kind.Path:
                {
                    path = new Vector3[pathPoints.Length + 1];
                    path[0] = (Vector3)current;
                    Array.Copy(pathPoints, 0, path, 1, pathPoints.Length);
                    pathLengths = new float[path.Length];
                    for (int i = 1; i < path.Length; i++)
                        pathLengths[i] = pathLengths[i - 1] + Vector3.Distance(path[i - 1], path[i]);
                    break;
                }
                default: start = current; break;
            }
        }

        /// <summary>Sets the member to the value at eased fraction f (0 = start value, 1 = end value).</summary>
        internal void Apply(object target, float f)
        {
            object value;
            if (f == 1f && kind != Kind.Path)   // exactly the end value, free of rounding
                value = end;
            else if (f == 0f && kind != Kind.Path)
                value = start;
            else switch (kind)
            {
                case Kind.Float: { float a = (float)start, b = (float)end; value = a + (b - a) * f; break; }
                case Kind.Vector3: value = Vector3.LerpUnclamped((Vector3)start, (Vector3)end, f); break;
                case Kind.Color: value = Color.LerpUnclamped((Color)start, (Color)end, f); break;
                case Kind.Path: value = PointOnPath(f); break;
                default: return;
            }
            Set(target, value);
        }

        /// <summary>The point at fraction f of the path's length; beyond the ends (overshooting eases) it goes on
        /// along the first or last segment of non-zero length.</summary>
        Vector3 PointOnPath(float f)
        {
            int n = path.Length;
            float total = pathLengths[n - 1];
            if (f == 1f || total <= 0f) return path[n - 1];   // a path of no length is one point
            float d = f * total;
            int seg;
            if (d <= 0f) { seg = 1; while (SegmentLength(seg) <= 0f) seg++; }
            else if (d >= total) { seg = n - 1; while (SegmentLength(seg) <= 0f) seg--; }
            else { seg = 1; while (seg < n - 1 && (pathLengths[seg] < d || SegmentLength(seg) <= 0f)) seg++; }
            return Vector3.LerpUnclamped(path[seg - 1], path[seg], (d - pathLengths[seg - 1]) / SegmentLength(seg));
        }

        float SegmentLength(int seg) { return pathLengths[seg] - pathLengths[seg - 1]; }

        internal string Name { get { return name; } }
    }
}
