/*
 * Converts loosely typed input, usually text from a client callback, into int, long, double, bool,
 * char, byte, DateTime or float, reporting failure instead of throwing. The Type-based TryParse
 * dispatches on the target type, parses input.ToString(), and passes input for any other type
 * through unchanged. The generic overload wraps it, and the overloads in the region parse straight
 * into one fixed type.
 */
using System;

namespace EvreTix.Tools
{
    public class ParserHelper
    {
        /// <summary>
        /// Example: TryParse&lt;int&gt;("42", out v) sets v to 42, and on failure v stays
        /// default(T). For a T outside the listed types the input passes through, and the cast
        /// succeeds only if the input already is a T; otherwise it throws InvalidCastException.
        /// </summary>
        public static bool TryParse<T>(object input, out T value)
        {
            value = default(T);
            object parseValue = null;
            if (!TryParse(typeof(T), input,out parseValue))
            {
                return false;
            }
            value = (T)parseValue;
            return true;
        }

        /// <summary>
        /// Returns true with a boxed value of the requested type, or false with result null. A null
        /// input fails even for unlisted types. Parsing uses the current culture, so decimal
        /// separators and date formats follow the thread's culture.
        /// </summary>
        public static bool TryParse(Type type, object input, out object result)
        {
            result = null;
            if (input == null)
            {
                return false;
            }

            if (typeof(int).Equals(type))
            {
                int value = int.MinValue;
                if(!int.TryParse(input.ToString(),out value))
                {
                    // On failure result stays null; the local start value, such as int.MinValue,
                    // is never returned.
                    return false;
                }
                result = value;
            }
            else if (typeof(long).Equals(type))
            {
                long value = long.MinValue;
                if (!long.TryParse(input.ToString(), out value))
                {
                    return false;
                }
                result = value;
                
            }
            else if (typeof(double).Equals(type))
            {
                double value = double.MinValue;
                if (!double.TryParse(input.ToString(), out value))
                {
                    return false;
                }
                result = value;
            }
            else if (typeof(bool).Equals(type))
            {
                bool value = false;
                if (!bool.TryParse(input.ToString(), out value))
                {
                    return false;
                }
                result = value;
            }
            else if (typeof(char).Equals(type))
            {
                char value = '\0';
                // char.TryParse succeeds only for a string of exactly one character.
                if (!char.TryParse(input.ToString(), out value))
                {
                    return false;
                }
                result = value;
            }
            else if (typeof(byte).Equals(type))
            {
                byte value = 0;
                if (!byte.TryParse(input.ToString(), out value))
                {
                    return false;
                }
                result = value;
            }
            else if (typeof(DateTime).Equals(type))
            {
                DateTime value = DateTime.MinValue;
                if (!DateTime.TryParse(input.ToString(), out value))
                {
                    return false;
                }
                result = value;
            }
            else if (typeof(float).Equals(type))
            {
                float value = float.MinValue;
                if (!float.TryParse(input.ToString(), out value))
                {
                    return false;
                }
                result = value;
            }
            else
            {
                // Any other type, including string, decimal and enums, receives the original
                // object unconverted, and this counts as success.
                result = input;
            }

            return true;
        }

        #region try parse
        /// <summary>
        /// These overloads parse input.ToString() into one fixed type. The out value ends up as the
        /// framework TryParse leaves it, for example 0 for int on failure, whatever start value was
        /// assigned first.
        /// </summary>
        public static bool TryParse(object input, out int value)
        {
            value = int.MinValue;
            if(!int.TryParse(input.ToString(),out value))
            {
                return false;
            }
            return true;
        }

        public static bool TryParse(object input,out long value)
        {
            value = long.MinValue;
            if (!long.TryParse(input.ToString(), out value))
            {
                return false;
            }
            return true;
        }

        public static bool TryParse(object input,out bool value)
        {
            value = false;
            if (!bool.TryParse(input.ToString(), out value))
            {
                return false;
            }
            return true;
        }

        public static bool TryParse(object input,out float value)
        {
            value = float.MinValue;
            if (!float.TryParse(input.ToString(), out value))
            {
                return false;
            }
            return true;
        }

        public static bool TryParse(object input, out double value)
        {
            value = double.MinValue;
            if (!double.TryParse(input.ToString(), out value))
            {
                return false;
            }
            return true;
        }

        public static bool TryParse(object input,out byte value)
        {
            value = 0;
            if (!byte.TryParse(input.ToString(), out value))
            {
                return false;
            }
            return true;
        }

        public static bool TryParse(object input,out char value)
        {
            value = '\0';
            if (!char.TryParse(input.ToString(), out value))
            {
                return false;
            }
            return true;
        }

        public static bool TryParse(object input,out DateTime value)
        {
            value = DateTime.MinValue;
            if (!DateTime.TryParse(input.ToString(), out value))
            {
                return false;
            }
            return true;
        }




        #endregion

    }
}
