/*
 * Provides a lazily created shared instance whose IsBaseClass tells MethodReflector.GetValidArgs
 * which parameter types to convert from text.
 */
using System;

namespace EvreTix.Reflection
{
    public class ReflectHelper
    {
        private static object syncRoot = new object();

        private static volatile ReflectHelper instance;

        public static ReflectHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        instance = new ReflectHelper();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// True when the type has no base or its base is Object or ValueType, as for string, int,
        /// DateTime or a class deriving directly from object; false for enums and classes deriving
        /// from another class; null throws.
        /// </summary>
        public bool IsBaseClass(Type type)
        {
            if (type == null)
            {
                throw new Exception("missing input.");
            }
            else
            {
                if (type.BaseType != null && type.BaseType.Name.ToUpper() != "OBJECT" && type.BaseType.Name.ToUpper() != "VALUETYPE")
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

    }
}
