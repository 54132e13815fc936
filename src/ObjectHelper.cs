/*
 * Compares two instances of one type property by property via reflection, producing one
 * ObjectComparison per public property with both values and an IsEqual check. CompareToIgnore
 * removes properties named in a selector, and CompareTo keeps only the selected ones.
 * TrimAllString trims string properties in place. Properties come from the static type T, so
 * derived objects passed as a base type compare only the base's properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Linq.Expressions;

namespace RaldeZo
{
    public static class ObjectHelper
    {
        /// <summary>
        /// ignore must be a new-expression such as x =&gt; new { x.A, x.B }, since the cast below
        /// throws otherwise. Names come from the anonymous type's members, so new { Z = x.A } is
        /// matched as Z, and any name that is not a property of T throws InvalidOperationException.
        /// </summary>
        public static List<ObjectComparison> CompareToIgnore<T>(this T source, T target, Expression<Func<T, Object>> ignore = null)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source", "Argument must not be null");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target", "Argument must not be null");
            }

            List<ObjectComparison> result = new List<ObjectComparison>();

            // Every listed property is read with GetValue and no index, so T must not expose a
            // public indexer.
            List<PropertyInfo> properties = typeof(T).GetProperties().ToList();

            if (ignore != null)
            {
                NewExpression nex = (NewExpression)ignore.Body;
                string[] members = nex.Members.Select(s => s.Name).ToArray();
                string[] propertyNames = properties.Select(s => s.Name).ToArray();
                string[] strExcept = members.Except(propertyNames).ToArray();

                if (strExcept.Any())
                {
                    throw new InvalidOperationException(string.Format("{0} dosen't contains '{1}'.", typeof(T).Name, string.Join(",", strExcept)));
                }

                properties.RemoveAll(r => members.Contains(r.Name));
            }


            foreach (PropertyInfo prop in properties)
            {
                result.Add(new ObjectComparison()
                {
                    Name = prop.Name,
                    DataType = prop.PropertyType.Name,
                    SourceValue = prop.GetValue(source),
                    TargetValue = prop.GetValue(target),
                });
            }
            return result;
        }
        public static List<ObjectComparison> CompareTo<T>(this T source, T target, Expression<Func<T, Object>> interest = null)
        {

            if (source == null)
            {
                throw new ArgumentNullException("source", "Argument must not be null");
            }

            if (target == null)
            {
                throw new ArgumentNullException("target", "Argument must not be null");
            }

            List<ObjectComparison> result = new List<ObjectComparison>();

            List<PropertyInfo> properties = typeof(T).GetProperties().ToList();

            // A new-expression selects several properties, and a single member access selects one;
            // a value-type member comes boxed in a Convert, which is looked through. Any other body
            // leaves every property in the list.
            if (interest != null)
            {
                Expression body = interest.Body.NodeType == ExpressionType.Convert ? ((UnaryExpression)interest.Body).Operand : interest.Body;
                if (body.NodeType == ExpressionType.New)
                {
                    NewExpression expr = (NewExpression)body;
                    string[] members = expr.Members.Select(s => s.Name).ToArray();
                    string[] propertyNames = properties.Select(s => s.Name).ToArray();
                    string[] strExcept = members.Except(propertyNames).ToArray();

                    if (strExcept.Any())
                    {
                        throw new InvalidOperationException(string.Format("{0} dosen't contains '{1}'.", typeof(T).Name, string.Join(",", strExcept)));
                    }

                    // The result keeps T's property order, not the order in the selector.
                    properties = properties.Where(r => members.Contains(r.Name)).ToList();
                }
                else if (body.NodeType == ExpressionType.MemberAccess)
                {
                    MemberExpression expr = (MemberExpression)body;

                    // Unlike the new-expression case, a member that is not a property of T, such
                    // as a field, silently leaves the list empty.
                    properties = properties.Where(r => r.Name == expr.Member.Name).ToList();
                }
            }

            foreach (PropertyInfo prop in properties)
            {
                result.Add(new ObjectComparison()
                {
                    Name = prop.Name,
                    DataType = prop.PropertyType.Name,
                    SourceValue = prop.GetValue(source),
                    TargetValue = prop.GetValue(target),
                });
            }
            return result;

        }
        public static void TrimAllString<T>(this T obj) where T : new()
        {

            if (obj == null)
            {
                throw new ArgumentNullException("obj", "Argument cannot be null");
            }

            // Only properties declared as string are touched, and null values stay null. For
            // example, " ab " becomes "ab". Every such property must have a setter, or SetValue
            // throws.
            foreach (PropertyInfo p in typeof(T).GetProperties().Where(w => w.PropertyType == typeof(string)).ToList())
            {
                string val = p.GetValue(obj)?.ToString().Trim();
                p.SetValue(obj, val);
            }
        }

    }

    public class ObjectComparison
    {
        /// <summary>
        /// Property Name
        /// </summary>
        public String Name
        {
            get;
            set;
        }

        /// <summary>
        /// Property Data Type
        /// </summary>
        public String DataType
        {
            get;
            set;
        }

        /// <summary>
        /// Source Property Value
        /// </summary>
        public object SourceValue
        {
            get;
            set;
        }

        /// <summary>
        /// Target Property Value
        /// </summary>
        public object TargetValue
        {
            get;
            set;
        }

        /// <summary>
        /// Return true if value of SourceValue and Value of TargetValue are Equal
        /// </summary>
        public Boolean IsEqual
        {
            // Uses object.Equals, so two nulls are equal and boxed values compare by value: boxed
            // 5 equals boxed 5. Reference types without an Equals override compare by identity.
            get
            {
                return object.Equals(this.SourceValue, this.TargetValue);
            }
        }
    }
}
