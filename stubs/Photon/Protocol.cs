// Stand-in for ExitGames.Client.Photon.Protocol (Photon client library): binary serialization of the types Photon can send, plus registered custom types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ExitGames.Client.Photon
{
    public delegate byte[] SerializeMethod(object customObject);

    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    /// <summary>
    /// Writes null, bool, byte, short, int, long, float, double, string, arrays, Hashtable,
    /// Dictionary and the custom types registered with PhotonPeer.RegisterType. An enum is written
    /// as its underlying number, so it reads back as that number. Any other type throws.
    /// A custom type not registered in this process (the room server's, passing on what clients
    /// sent) is read as its bytes and written back as it came.
    /// </summary>
    public static class Protocol
    {
        private const byte NullCode = 42;
        private const byte ObjectCode = 0;
        private const byte BoolCode = 111;
        private const byte ByteCode = 98;
        private const byte ShortCode = 107;
        private const byte IntCode = 105;
        private const byte LongCode = 108;
        private const byte FloatCode = 102;
        private const byte DoubleCode = 100;
        private const byte StringCode = 115;
        private const byte ArrayCode = 121;
        private const byte HashtableCode = 104;
        private const byte DictionaryCode = 68;
        private const byte CustomCode = 99;

        private class CustomType
        {
            public Type Type;
            public byte Code;
            public SerializeMethod Serialize;
            public DeserializeMethod Deserialize;
        }

        /// <summary>A value of a custom type not registered here, kept as its code and bytes.</summary>
        private class RawCustom
        {
            public byte Code;
            public byte[] Bytes;
        }

        /// <summary>An array of a custom type not registered here: its code and its elements.</summary>
        private class RawCustomArray
        {
            public byte Code;
            public object[] Items;
        }

        private static readonly Dictionary<Type, CustomType> typeDict = new Dictionary<Type, CustomType>();
        private static readonly Dictionary<byte, CustomType> codeDict = new Dictionary<byte, CustomType>();

        internal static bool TryRegisterType(Type type, byte typeCode, SerializeMethod serializeFunction, DeserializeMethod deserializeFunction)
        {
            lock (typeDict)
            {
                if (type == null || codeDict.ContainsKey(typeCode) || typeDict.ContainsKey(type))
                {
                    return false;
                }
                CustomType customType = new CustomType { Type = type, Code = typeCode, Serialize = serializeFunction, Deserialize = deserializeFunction };
                codeDict.Add(typeCode, customType);
                typeDict.Add(type, customType);
                return true;
            }
        }

        /// <summary>
        /// Builds its bytes with BinaryWriter, so numbers come out little-endian, strings carry a
        /// 7-bit encoded length, and counts and custom-type lengths are 4-byte ints. Photon's own
        /// Protocol16 format writes big-endian values with 2-byte lengths, so bytes from this stub
        /// read back only through this stub's Deserialize.
        /// </summary>
        public static byte[] Serialize(object obj)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            WriteValue(writer, obj, null);
            writer.Flush();
            return stream.ToArray();
        }

        public static object Deserialize(byte[] serializedData)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(serializedData));
            return ReadValue(reader);
        }

        /// <summary>A copy made by writing and reading the value, as a receiver would get it.</summary>
        internal static object Copy(object obj)
        {
            return Deserialize(Serialize(obj));
        }

        internal static Dictionary<byte, object> CopyParameters(Dictionary<byte, object> parameters)
        {
            Dictionary<byte, object> copy = new Dictionary<byte, object>();
            if (parameters != null)
            {
                foreach (KeyValuePair<byte, object> pair in parameters)
                {
                    copy[pair.Key] = Copy(pair.Value);
                }
            }
            return copy;
        }

        private static CustomType FindCustom(Type type)
        {
            lock (typeDict)
            {
                CustomType customType;
                typeDict.TryGetValue(type, out customType);
                return customType;
            }
        }

        private static void WriteValue(BinaryWriter writer, object value, Type declaredType)
        {
            if (value == null)
            {
                writer.Write(NullCode);
                return;
            }
            if (value is RawCustom)
            {
                RawCustom raw = (RawCustom)value;
                writer.Write(CustomCode);
                writer.Write(raw.Code);
                writer.Write(raw.Bytes.Length);
                writer.Write(raw.Bytes);
                return;
            }
            if (value is RawCustomArray)
            {
                RawCustomArray raw = (RawCustomArray)value;
                writer.Write(ArrayCode);
                writer.Write(CustomCode);
                writer.Write(raw.Code);
                writer.Write(raw.Items.Length);
                foreach (object item in raw.Items)
                {
                    WriteValue(writer, item, null);
                }
                return;
            }
            Type type = value.GetType();
            CustomType custom = FindCustom(type) ?? (declaredType != null ? FindCustom(declaredType) : null);
            if (custom != null)
            {
                writer.Write(CustomCode);
                writer.Write(custom.Code);
                byte[] bytes = custom.Serialize(value) ?? new byte[0];
                writer.Write(bytes.Length);
                writer.Write(bytes);
                return;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    writer.Write(BoolCode);
                    writer.Write(Convert.ToBoolean(value));
                    return;
                case TypeCode.Byte:
                    writer.Write(ByteCode);
                    writer.Write(Convert.ToByte(value));
                    return;
                case TypeCode.Int16:
                    writer.Write(ShortCode);
                    writer.Write(Convert.ToInt16(value));
                    return;
                case TypeCode.Int32:
                    writer.Write(IntCode);
                    writer.Write(Convert.ToInt32(value));
                    return;
                case TypeCode.Int64:
                    writer.Write(LongCode);
                    writer.Write(Convert.ToInt64(value));
                    return;
                case TypeCode.Single:
                    writer.Write(FloatCode);
                    writer.Write(Convert.ToSingle(value));
                    return;
                case TypeCode.Double:
                    writer.Write(DoubleCode);
                    writer.Write(Convert.ToDouble(value));
                    return;
                case TypeCode.String:
                    writer.Write(StringCode);
                    writer.Write((string)value);
                    return;
            }
            if (type.IsArray)
            {
                Array array = (Array)value;
                Type elementType = type.GetElementType();
                writer.Write(ArrayCode);
                WriteTypeInfo(writer, elementType);
                writer.Write(array.Length);
                foreach (object element in array)
                {
                    WriteValue(writer, element, elementType);
                }
                return;
            }
            if (value is Hashtable)
            {
                Hashtable hashtable = (Hashtable)value;
                writer.Write(HashtableCode);
                writer.Write(hashtable.Count);
                foreach (DictionaryEntry entry in hashtable)
                {
                    WriteValue(writer, entry.Key, null);
                    WriteValue(writer, entry.Value, null);
                }
                return;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dictionary = (IDictionary)value;
                Type[] arguments = type.GetGenericArguments();
                writer.Write(DictionaryCode);
                WriteTypeInfo(writer, arguments[0]);
                WriteTypeInfo(writer, arguments[1]);
                writer.Write(dictionary.Count);
                foreach (DictionaryEntry entry in dictionary)
                {
                    WriteValue(writer, entry.Key, arguments[0]);
                    WriteValue(writer, entry.Value, arguments[1]);
                }
                return;
            }
            throw new Exception("cannot serialize(): " + type);
        }

        private static void WriteTypeInfo(BinaryWriter writer, Type type)
        {
            if (type == typeof(object))
            {
                writer.Write(ObjectCode);
                return;
            }
            CustomType custom = FindCustom(type);
            if (custom != null)
            {
                writer.Write(CustomCode);
                writer.Write(custom.Code);
                return;
            }
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean: writer.Write(BoolCode); return;
                case TypeCode.Byte: writer.Write(ByteCode); return;
                case TypeCode.Int16: writer.Write(ShortCode); return;
                case TypeCode.Int32: writer.Write(IntCode); return;
                case TypeCode.Int64: writer.Write(LongCode); return;
                case TypeCode.Single: writer.Write(FloatCode); return;
                case TypeCode.Double: writer.Write(DoubleCode); return;
                case TypeCode.String: writer.Write(StringCode); return;
            }
            if (type.IsArray)
            {
                writer.Write(ArrayCode);
                WriteTypeInfo(writer, type.GetElementType());
                return;
            }
            if (type == typeof(Hashtable))
            {
                writer.Write(HashtableCode);
                return;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                Type[] arguments = type.GetGenericArguments();
                writer.Write(DictionaryCode);
                WriteTypeInfo(writer, arguments[0]);
                WriteTypeInfo(writer, arguments[1]);
                return;
            }
            throw new Exception("cannot serialize(): " + type);
        }

        private static Type ReadTypeInfo(BinaryReader reader)
        {
            byte code = reader.ReadByte();
            switch (code)
            {
                case ObjectCode: return typeof(object);
                case BoolCode: return typeof(bool);
                case ByteCode: return typeof(byte);
                case ShortCode: return typeof(short);
                case IntCode: return typeof(int);
                case LongCode: return typeof(long);
                case FloatCode: return typeof(float);
                case DoubleCode: return typeof(double);
                case StringCode: return typeof(string);
                case ArrayCode: return ReadTypeInfo(reader).MakeArrayType();
                case HashtableCode: return typeof(Hashtable);
                case DictionaryCode:
                    Type keyType = ReadTypeInfo(reader);
                    Type valueType = ReadTypeInfo(reader);
                    return typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
                case CustomCode:
                    return CustomByCode(reader.ReadByte()).Type;
            }
            throw new Exception("cannot deserialize(): unknown type code " + code);
        }

        private static CustomType CustomByCode(byte code)
        {
            CustomType customType = FindCustomByCode(code);
            if (customType == null)
            {
                throw new Exception("cannot deserialize(): no custom type registered for code " + code);
            }
            return customType;
        }

        private static CustomType FindCustomByCode(byte code)
        {
            lock (typeDict)
            {
                CustomType customType;
                codeDict.TryGetValue(code, out customType);
                return customType;
            }
        }

        private static object ReadValue(BinaryReader reader)
        {
            byte code = reader.ReadByte();
            switch (code)
            {
                case NullCode: return null;
                case BoolCode: return reader.ReadBoolean();
                case ByteCode: return reader.ReadByte();
                case ShortCode: return reader.ReadInt16();
                case IntCode: return reader.ReadInt32();
                case LongCode: return reader.ReadInt64();
                case FloatCode: return reader.ReadSingle();
                case DoubleCode: return reader.ReadDouble();
                case StringCode: return reader.ReadString();
                case CustomCode:
                {
                    byte customCode = reader.ReadByte();
                    CustomType custom = FindCustomByCode(customCode);
                    int length = reader.ReadInt32();
                    byte[] bytes = reader.ReadBytes(length);
                    return custom == null ? new RawCustom { Code = customCode, Bytes = bytes } : custom.Deserialize(bytes);
                }
                case ArrayCode:
                {
                    long start = reader.BaseStream.Position;
                    if (reader.ReadByte() == CustomCode)
                    {
                        byte elementCode = reader.ReadByte();
                        if (FindCustomByCode(elementCode) == null)
                        {
                            RawCustomArray raw = new RawCustomArray { Code = elementCode, Items = new object[reader.ReadInt32()] };
                            for (int i = 0; i < raw.Items.Length; i++)
                            {
                                raw.Items[i] = ReadValue(reader);
                            }
                            return raw;
                        }
                    }
                    reader.BaseStream.Position = start;
                    Type elementType = ReadTypeInfo(reader);
                    int length = reader.ReadInt32();
                    Array array = Array.CreateInstance(elementType, length);
                    for (int i = 0; i < length; i++)
                    {
                        array.SetValue(ReadValue(reader), i);
                    }
                    return array;
                }
                case HashtableCode:
                {
                    int count = reader.ReadInt32();
                    Hashtable hashtable = new Hashtable(count);
                    for (int i = 0; i < count; i++)
                    {
                        object key = ReadValue(reader);
                        hashtable[key] = ReadValue(reader);
                    }
                    return hashtable;
                }
                case DictionaryCode:
                {
                    Type keyType = ReadTypeInfo(reader);
                    Type valueType = ReadTypeInfo(reader);
                    IDictionary dictionary = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(keyType, valueType));
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        object key = ReadValue(reader);
                        dictionary[key] = ReadValue(reader);
                    }
                    return dictionary;
                }
            }
            throw new Exception("cannot deserialize(): unknown type code " + code);
        }
    }
}
