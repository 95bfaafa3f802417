// Stand-in for Mono.Android: Java.Lang, Java.IO, Java.Security, Java.Util.Concurrent and Java.Interop as the code calls them.
using System;
using System.Security.Cryptography;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable(string message) : base(message)
        {
        }

        /// <summary>
        /// Java's Throwable(cause) uses cause.toString() as its message, which is the class name
        /// plus the cause's message. This stub uses the cause's message alone.
        /// </summary>
        public Throwable(Throwable cause) : base(cause?.Message, cause)
        {
        }

        public void Dispose()
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message)
        {
        }

        public Exception(Throwable cause) : base(cause)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public sealed class String : Object
    {
        private readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        private readonly string _path;

        public File(string path)
        {
            _path = path;
        }

        public string AbsolutePath => System.IO.Path.GetFullPath(_path);

        public override string ToString() => _path;
    }
}

namespace Java.Security
{
    public sealed class MessageDigest : Java.Lang.Object
    {
        private readonly Func<byte[], byte[]> _hash;

        private MessageDigest(Func<byte[], byte[]> hash)
        {
            _hash = hash;
        }

        public static MessageDigest GetInstance(string algorithm)
        {
            // Only SHA-1 is known here, while Java also offers names such as MD5 and SHA-256. Any
            // other name throws a plain Java.Lang.Exception, not NoSuchAlgorithmException.
            switch (algorithm.ToUpperInvariant())
            {
                case "SHA1":
                case "SHA-1":
                    return new MessageDigest(SHA1.HashData);
                default:
                    throw new Java.Lang.Exception(algorithm + " MessageDigest not available");
            }
        }

        public byte[] Digest(byte[] input) => _hash(input);
    }
}

namespace Java.Util.Concurrent
{
    public sealed class TimeUnit : Java.Lang.Object
    {
        private readonly TimeSpan _unit;

        private TimeUnit(TimeSpan unit)
        {
            _unit = unit;
        }

        public static TimeUnit Minutes { get; } = new TimeUnit(TimeSpan.FromMinutes(1));

        internal TimeSpan ToTimeSpan(long duration) => _unit * duration;
    }
}

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject
        {
            if (instance is null)
            {
                return null;
            }

            return instance as T ?? throw new InvalidCastException($"Unable to convert instance of type '{instance.GetType()}' to type '{typeof(T)}'.");
        }
    }
}
