// Stand-in for the Android platform: java.lang (Object, String, Class, Exception, Long) and Android.Runtime.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
        string ToString();
    }

    public class Object : IDisposable, Android.Runtime.IJavaObject
    {
        public Object()
        {
        }

        /// <summary>
        /// Always zero in this stub, whereas a live Xamarin.Android object carries a nonzero JNI
        /// handle.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public Class Class => new Class(GetType());

        public virtual void Dispose()
        {
        }

        public static implicit operator Object(string value) => value == null ? null : new String(value);
        public static implicit operator Object(int value) => new Boxed(value);
        public static implicit operator Object(long value) => new Boxed(value);
        public static implicit operator Object(bool value) => new Boxed(value);
        public static implicit operator Object(double value) => new Boxed(value);
        public static implicit operator Object(float value) => new Boxed(value);
        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => Convert.ToInt32(((Boxed)value).Value);
        public static explicit operator long(Object value) => Convert.ToInt64(((Boxed)value).Value);
        public static explicit operator bool(Object value) => Convert.ToBoolean(((Boxed)value).Value);
        public static explicit operator double(Object value) => Convert.ToDouble(((Boxed)value).Value);

        /// <summary>A .NET value handed where a Java object is expected.</summary>
        internal sealed class Boxed : Object
        {
            public Boxed(object value) { Value = value; }
            public object Value { get; }
            public override string ToString() => Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
            public override bool Equals(object obj) => obj is Boxed b && Equals(b.Value, Value);
            public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        }
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;

        public String(string value) { this.value = value ?? string.Empty; }

        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => value.GetEnumerator();
        public override string ToString() => value;
        public override bool Equals(object obj) => obj is String s && s.value == value;
        public override int GetHashCode() => value.GetHashCode();
    }

    public sealed class Class : Object
    {
        readonly Type type;

        public Class(Type type) { this.type = type; }

        public string SimpleName => type.Name;
        public string Name => type.FullName;

        /// <summary>
        /// Java's getDeclaredField searches only the class itself, but this stub also walks the
        /// base types, so an inherited field is found instead of throwing NoSuchFieldException.
        /// </summary>
        public Reflect.Field GetDeclaredField(string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return new Reflect.Field(f);
                }
            }
            throw new NoSuchFieldException(name);
        }
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
        public void PrintStackTrace() => Console.Error.WriteLine(ToString());
    }

    /// <summary>
    /// Here Throwable derives from Exception, the reverse of Java, where Exception extends
    /// Throwable, so in this stub a catch of Throwable misses a plain Exception.
    /// </summary>
    public class Throwable : Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
    }

    public class NoSuchFieldException : Exception
    {
        public NoSuchFieldException(string name) : base(name) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public sealed class Long : Object
    {
        readonly long value;

        public Long(long value) { this.value = value; }

        public long LongValue() => value;
        public static long ParseLong(string s) => long.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
        public static Long ValueOf(string s) => new Long(ParseLong(s));
        public static Long ValueOf(long l) => new Long(l);
        public static implicit operator long(Long l) => l.value;
        public override string ToString() => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
    }

    public static class Extensions
    {
        /// <summary>
        /// This stub casts with a .NET "as" and gives null for a wrong type, whereas
        /// Xamarin.Android's JavaCast throws InvalidCastException.
        /// </summary>
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject => instance as T;
    }
}
