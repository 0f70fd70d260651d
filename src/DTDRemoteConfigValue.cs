/*
 * Wraps one remote configuration value, held as a boxed object, together with the source it came
 * from, and exposes it through typed accessors. Each accessor tests the boxed type in the same
 * order (short, int, long, float, double, bool, string) and converts from the first match, so one
 * stored value can be read as any type. Numeric narrowing goes through System.Convert and can
 * throw OverflowException. Strings are parsed with TryParse and fall back to the type's default
 * when parsing fails. Any other stored type, null included, reads as null, 0 or false.
 */
using System;
namespace LansaVan.Analytics.UnityWrapper.Windows
{
    public class DTDRemoteConfigValue
    {
        /// <summary>
        /// Boxed payload; the accessors recognise only short, int, long, float, double, bool and
        /// string.
        /// </summary>
        private object value;

        /// <summary>
        /// The typed accessors ignore this; only ToString and the Source property report it.
        /// </summary>
        private DTDRemoteConfigSource source;

        /// <summary>
        /// Internal, so only wrapper code creates instances; neither argument is checked, and a
        /// null value is accepted.
        /// </summary>
        internal DTDRemoteConfigValue(object value, DTDRemoteConfigSource source)
        {
            this.value = value;
            this.source = source;
        }

        /// <summary>
        /// Numbers and booleans use the parameterless ToString, which formats with the current
        /// culture, so 1.5 can come out as "1,5" where the decimal separator is a comma. A bool
        /// gives "True" or "False". A string is returned as is, and anything else gives null.
        /// </summary>
        public string StringValue
        {
            get
            {
                object obj = this.value;
                if (obj is short)
                {
                    return ((short)obj).ToString();
                }
                if (obj is int)
                {
                    return ((int)obj).ToString();
                }
                if (obj is long)
                {
                    return ((long)obj).ToString();
                }
                if (obj is float)
                {
                    return ((float)obj).ToString();
                }
                if (obj is double)
                {
                    return ((double)obj).ToString();
                }
                if (obj is bool)
                {
                    return ((bool)obj).ToString();
                }
                string text = obj as string;
                if (text != null)
                {
                    return text;
                }
                return null;
            }
        }

        /// <summary>
        /// Integers and bool widen through Convert.ToSingle, with true giving 1 and false giving 0.
        /// Large longs lose precision, so 16777217 reads as 16777216. Strings are parsed with the
        /// current culture, and an unparsable string such as "abc" gives 0, as does an unrecognised
        /// type.
        /// </summary>
        public float FloatValue
        {
            get
            {
                object obj = this.value;
                if (obj is short)
                {
                    return global::System.Convert.ToSingle((short)obj);
                }
                if (obj is int)
                {
                    return global::System.Convert.ToSingle((int)obj);
                }
                if (obj is long)
                {
                    return global::System.Convert.ToSingle((long)obj);
                }
                if (obj is float)
                {
                    return (float)obj;
                }
                if (obj is double)
                {
                    return global::System.Convert.ToSingle((double)obj);
                }
                if (obj is bool)
                {
                    return global::System.Convert.ToSingle((bool)obj);
                }
                string s = obj as string;
                if (s != null)
                {
                    float result;
                    if (!float.TryParse(s, out result))
                    {
                        return 0f;
                    }
                    return result;
                }
                return 0f;
            }
        }

        /// <summary>
        /// Uses the same scheme as FloatValue but targets double, which holds every short, int and
        /// float exactly. A float is widened, not re-rounded, so 0.1f reads back as about
        /// 0.10000000149 rather than 0.1.
        /// </summary>
        public double DoubleValue
        {
            get
            {
                object obj = this.value;
                if (obj is short)
                {
                    return global::System.Convert.ToDouble((short)obj);
                }
                if (obj is int)
                {
                    return global::System.Convert.ToDouble((int)obj);
                }
                if (obj is long)
                {
                    return global::System.Convert.ToDouble((long)obj);
                }
                if (obj is float)
                {
                    return global::System.Convert.ToDouble((float)obj);
                }
                if (obj is double)
                {
                    return (double)obj;
                }
                if (obj is bool)
                {
                    return global::System.Convert.ToDouble((bool)obj);
                }
                string s = obj as string;
                if (s != null)
                {
                    double result;
                    if (!double.TryParse(s, out result))
                    {
                        return 0.0;
                    }
                    return result;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Wider values narrow through Convert.ToInt16, which throws OverflowException outside
        /// -32768..32767 (for example an int 40000) rather than clipping. Floating values round to
        /// the nearest integer with ties to even, so 2.5 gives 2 and 3.5 gives 4. A string that is
        /// out of range or not an integer, such as "1.5", fails TryParse and gives 0.
        /// </summary>
        public short Int16Value
        {
            get
            {
                object obj = this.value;
                if (obj is short)
                {
                    return (short)obj;
                }
                if (obj is int)
                {
                    return global::System.Convert.ToInt16((int)obj);
                }
                if (obj is long)
                {
                    return global::System.Convert.ToInt16((long)obj);
                }
                if (obj is float)
                {
                    return global::System.Convert.ToInt16((float)obj);
                }
                if (obj is double)
                {
                    return global::System.Convert.ToInt16((double)obj);
                }
                if (obj is bool)
                {
                    return global::System.Convert.ToInt16((bool)obj);
                }
                string s = obj as string;
                if (s != null)
                {
                    short result;
                    if (!short.TryParse(s, out result))
                    {
                        return 0;
                    }
                    return result;
                }
                return 0;
            }
        }

        /// <summary>
        /// Short and int widen implicitly. Long, float and double follow the Int16Value rules
        /// against the int range: they throw OverflowException when out of range and round halves
        /// to even.
        /// </summary>
        public int Int32Value
        {
            get
            {
                object obj = this.value;
                if (obj is short)
                {
                    return (short)obj;
                }
                if (obj is int)
                {
                    return (int)obj;
                }
                if (obj is long)
                {
                    return global::System.Convert.ToInt32((long)obj);
                }
                if (obj is float)
                {
                    return global::System.Convert.ToInt32((float)obj);
                }
                if (obj is double)
                {
                    return global::System.Convert.ToInt32((double)obj);
                }
                if (obj is bool)
                {
                    return global::System.Convert.ToInt32((bool)obj);
                }
                string s = obj as string;
                if (s != null)
                {
                    int result;
                    if (!int.TryParse(s, out result))
                    {
                        return 0;
                    }
                    return result;
                }
                return 0;
            }
        }

        /// <summary>
        /// Short, int and long always fit here, so only float and double can overflow; a double
        /// 1e20 throws OverflowException.
        /// </summary>
        public long Int64Value
        {
            get
            {
                object obj = this.value;
                if (obj is short)
                {
                    return (short)obj;
                }
                if (obj is int)
                {
                    return (int)obj;
                }
                if (obj is long)
                {
                    return (long)obj;
                }
                if (obj is float)
                {
                    return global::System.Convert.ToInt64((float)obj);
                }
                if (obj is double)
                {
                    return global::System.Convert.ToInt64((double)obj);
                }
                if (obj is bool)
                {
                    return global::System.Convert.ToInt32((bool)obj);
                }
                string s = obj as string;
                if (s != null)
                {
                    long result;
                    if (!long.TryParse(s, out result))
                    {
                        return 0L;
                    }
                    return result;
                }
                return 0L;
            }
        }

        /// <summary>
        /// Any nonzero number is true and zero is false, so 0.0001 gives true. A string must read
        /// "true" or "false", ignoring case and surrounding whitespace. "1", "yes", null and
        /// unrecognised types all give false.
        /// </summary>
        public bool BoolValue
        {
            get
            {
                object obj = this.value;
                if (obj is short)
                {
                    return global::System.Convert.ToBoolean((short)obj);
                }
                if (obj is int)
                {
                    return global::System.Convert.ToBoolean((int)obj);
                }
                if (obj is long)
                {
                    return global::System.Convert.ToBoolean((long)obj);
                }
                if (obj is float)
                {
                    return global::System.Convert.ToBoolean((float)obj);
                }
                if (obj is double)
                {
                    return global::System.Convert.ToBoolean((double)obj);
                }
                if (obj is bool)
                {
                    return (bool)obj;
                }
                string s = obj as string;
                if (s == null)
                {
                    return false;
                }
                bool result;
                if (!bool.TryParse(s, out result))
                {
                    return false;
                }
                return result;
            }
        }

        /// <summary>
        /// Nothing is cached, so after the setter replaces the payload every typed accessor reads
        /// the new value on its next call.
        /// </summary>
        internal object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        internal DTDRemoteConfigSource Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.source = value;
            }
        }

        /// <summary>
        /// For example, an int 5 from Remote formats as "value: [5] source: Remote", and a null
        /// value leaves the brackets empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("value: [{0}] source: {1}", this.value, this.source);
        }
    }
}
