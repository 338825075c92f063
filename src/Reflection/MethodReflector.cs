/*
 * Invokes and inspects instance methods by name through reflection, for page methods chosen at run
 * time. GetValue and SetValue find the method on the given type, retry on base types when the
 * lookup misses, convert the supplied arguments with GetValidArgs and invoke the method. GetValue
 * returns the method's result, while SetValue reports success as a bool and absorbs invocation
 * errors. GetMethods, GetArgs and HasReturn list method names, parameter names and whether a
 * method returns a value, which script generation needs.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;

namespace EvreTix.Reflection
{
    public class MethodReflector
    {
        /// <summary>
        /// obtain value from the method calling.
        /// </summary>
        /// <param name="type">obj's type</param>
        /// <param name="obj">object</param>
        /// <param name="method">methodname</param>
        /// <param name="parameters">parameters for calling.</param>
        /// <returns>result from the method</returns>
        public static object GetValue(Type type, object obj, string method, params object[] parameters)
        {
            // A null type, a null target or an empty name returns null, the same value a method
            // returning null produces.
            if (type == null)
            {
                return null;
            }
            if (obj == null)
            {
                return null;
            }
            if (string.IsNullOrEmpty(method))
            {
                return null;
            }


            //obtain method from type
            MethodInfo methodinfo = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            
            // With these flags GetMethod finds members declared here and inherited public ones,
            // but not private members of base types, so a miss retries on the base type. The walk
            // stops, returning null, at a base named Object or ValueType.
            if (methodinfo == null)
            {
                if (type.BaseType.Name.ToUpper() != "OBJECT" && type.BaseType.Name.ToUpper() != "VALUETYPE")
                {
                    return GetValue(type.BaseType, obj, method, parameters);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                //obtain valid args
                List<object> args = GetValidArgs(methodinfo, parameters);


                // Exceptions from argument conversion propagate directly; exceptions from the
                // invoked method arrive wrapped in TargetInvocationException.
                return methodinfo.Invoke(obj, args.ToArray());
            }
        }

        /// <summary>
        /// Matches values to parameters by position. The counts must be equal, with null parameters
        /// counting as zero, or this throws. A parameter whose type's base is null, Object or
        /// ValueType (int, string, DateTime) goes through ParserHelper.TryParse, and any other type
        /// gets the value as passed. Example: ["2","x"] for (int a, int b) throws on b.
        /// </summary>
        private static List<object> GetValidArgs(MethodInfo info, object[] parameters)
        {
            List<object> list = new List<object>();
            int index = 0;
            int count = parameters == null ? 0 : parameters.Length;
            if (info.GetParameters().Length != count)
            {
                throw new Exception("input parameters do not fit for the method.");
            }
            foreach (ParameterInfo p in info.GetParameters())
            {
                object value = parameters[index];
                // A null value for such a parameter fails TryParse and so throws.
                if (ReflectHelper.Instance.IsBaseClass(p.ParameterType) && !EvreTix.Tools.ParserHelper.TryParse(p.ParameterType, parameters[index],out value))
                {                        
                    throw new Exception("cannot transform the input value to method. need type = " + p.ParameterType.Name);
                }

                list.Add(value);
                index++;
            }

            return list;
        }

        /// <summary>
        /// default call the method with no return. if some value can be obtained by setting method, so call GetValue.
        /// </summary>
        public static bool SetValue(object obj,string method, params object[] parameters)
        {
            // Resolves the object's run-time type and delegates to the Type overload.
            if (obj == null || string.IsNullOrEmpty(method))
            {
                return false;
            }
            
            Type type=obj.GetType();
            return SetValue(type, obj, method, parameters);
        }


        /// <summary>
        /// default call the method with no return. if some value can be obtained by setting method, so call GetValue.
        /// </summary>
        public static bool SetValue(Type type,object obj, string method, params object[] parameters)
        {

            if (obj == null || string.IsNullOrEmpty(method))
            {
                return false;
            }

            if (type == null)
            {
                return false;
            }

            //obtain method from type
            MethodInfo methodinfo = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
                      
            // Same base-type walk as GetValue.
            if (methodinfo == null)
            {
                if (type.BaseType.Name.ToUpper() != "OBJECT" && type.BaseType.Name.ToUpper() != "VALUETYPE")
                {
                    return SetValue(type.BaseType, obj, method, parameters);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Any exception, from argument conversion or from the invoked method, becomes
                // false instead of propagating.
                try
                {
                    methodinfo.Invoke(obj, GetValidArgs(methodinfo, parameters).ToArray());
                    return true;
                }
                catch
                {
                    return false;
                }


            }

        }
        


        /// <summary>
        /// obtain the method of the type.
        /// </summary>
        public static List<string> GetMethods(Type type)
        {
            // Returns names only, for public instance methods including inherited ones, with an
            // overloaded name repeated once per overload; a null type gives an empty list.
            List<string> list = new List<string>();

            if (type == null)
            {
                return list;
            }

            MethodInfo[] infos = type.GetMethods(BindingFlags.Public | BindingFlags.Instance);
            foreach (MethodInfo info in infos)
            {
                list.Add(info.Name);
            }
            return list;
        }
        
        /// <summary>
        /// obtain the parameter names of the method.
        /// </summary>
        public static List<string> GetArgs(Type type, string method)
        {
            List<string> list = new List<string>();
            if (type == null || string.IsNullOrEmpty(method))
            {
                return list;
            }

            // Uses the same lookup and base-type walk as GetValue, returning parameter names in
            // declaration order; a method that is not found gives an empty list.
            MethodInfo info = type.GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if (info == null)
            {
                if (type.BaseType.Name.ToUpper() != "OBJECT" && type.BaseType.Name.ToUpper() != "VALUETYPE")
                {
                    return GetArgs(type.BaseType, method);
                }
                else
                {
                    return list;
                }
            }

            try
            {
                foreach (ParameterInfo p in info.GetParameters())
                {
                    list.Add(p.Name);
                }

                return list;
            }
            catch
            {
                return list;
            }
        }


        /// <summary>
        /// check if the method has return value
        /// </summary>
        public static bool HasReturn(Type type, string method)
        {
            // A null type or name, or a name GetMethod cannot resolve on this type, throws instead
            // of returning false; there is no base-type walk here.
            if (type==null)
            {
                throw new Exception(string.Format("missing method {0} for type {1}.",method,type));
            }
            if (method == null)
            {
                throw new Exception(string.Format("missing method {0} for type {1}.", method, type));
            }

            MethodInfo methodinfo = type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
            
            if (methodinfo == null)
            {
                throw new Exception(string.Format("missing method {0} for type {1}.", method, type));
            }
            else
            {
                //not VOID will has return
                if (methodinfo.ReturnType == null)
                {
                    return false;
                }
                else
                {
                    // Compares the return type's name, so void gives false and any other type,
                    // such as string or int, gives true.
                    if (methodinfo.ReturnType.Name.Trim().ToUpper() == "VOID")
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
}
