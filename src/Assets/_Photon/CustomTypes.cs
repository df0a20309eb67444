/*
 * Lets Photon carry the game's own types by giving each one a type code and a pair of byte
 * converters. Vectors, rotations and damage redirections use fixed layouts of 4-byte values.
 * Players, hero params and scores go through a reflection-based writer and reader that walk the
 * same member order, so both ends need identical type definitions. Players of any IPlayer kind are
 * flattened to PlayerInfo on the way out and always arrive as PlayerInfo.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using Assets._Client;
using Assets._Controllable.BasicEntity;
using Assets._Skins;
using ExitGames.Client.Photon;

namespace Assets._Photon
{
    /// <summary>
    /// Registers the game's own types that travel in Photon messages: players (IPlayer, sent as
    /// PlayerInfo), HeroParams, a hero's Score, damage redirections, and the engine's vectors and
    /// rotations. Each object is written as its public fields and read-write
    /// properties in declaration order.
    /// </summary>
    public static class CustomTypes
    {
        private static bool registered;

        public static void Register()
        {
            // Every call after the first returns here, so each type is registered only once.
            if (registered)
                return;
            registered = true;
            PhotonPeer.RegisterType(typeof(IPlayer), (byte)'P', SerializePlayer, DeserializePlayer);
            PhotonPeer.RegisterType(typeof(HeroParams), (byte)'H', SerializeHeroParams, DeserializeHeroParams);
            // Score has no converter of its own; it goes straight through the reflection writer
            // and reader with its own type.
            PhotonPeer.RegisterType(typeof(Score), (byte)'S', value => Write(value, typeof(Score)), data => Read(data, typeof(Score)));
            PhotonPeer.RegisterType(typeof(DamageRedirectInfo), (byte)'D', SerializeDamageRedirect, DeserializeDamageRedirect);
            // Vector and rotation converters lay out their components as consecutive floats: 8
            // bytes for a Vector2, 12 for a Vector3 and 16 for a Quaternion in x, y, z, w order,
            // read back by float index.
            PhotonPeer.RegisterType(typeof(UnityEngine.Vector2), (byte)'W', value => Floats(((UnityEngine.Vector2)value).x, ((UnityEngine.Vector2)value).y),
                data => new UnityEngine.Vector2(Float(data, 0), Float(data, 1)));
            PhotonPeer.RegisterType(typeof(UnityEngine.Vector3), (byte)'V', value => Floats(((UnityEngine.Vector3)value).x, ((UnityEngine.Vector3)value).y, ((UnityEngine.Vector3)value).z),
                data => new UnityEngine.Vector3(Float(data, 0), Float(data, 1), Float(data, 2)));
            PhotonPeer.RegisterType(typeof(UnityEngine.Quaternion), (byte)'Q', value => Floats(((UnityEngine.Quaternion)value).x, ((UnityEngine.Quaternion)value).y, ((UnityEngine.Quaternion)value).z, ((UnityEngine.Quaternion)value).w),
                data => new UnityEngine.Quaternion(Float(data, 0), Float(data, 1), Float(data, 2), Float(data, 3)));
        }

        /// <summary>A damage redirection travels with its target's entity id (-1 for none).</summary>
        private static byte[] SerializeDamageRedirect(object customObject)
        {
            DamageRedirectInfo info = (DamageRedirectInfo)customObject;
            // The layout is a fixed 12 bytes: the target id as an int at 0, manaCost at 4 and
            // dmgFactor at 8. For example, id 7, cost 10 and factor 0.5 put 7 in bytes 0-3, 10f in
            // 4-7 and 0.5f in 8-11.
            byte[] bytes = new byte[12];
            BitConverter.GetBytes(info.target != null ? info.target.Id : -1).CopyTo(bytes, 0);
            Floats(info.manaCost, info.dmgFactor).CopyTo(bytes, 4);
            return bytes;
        }

        private static object DeserializeDamageRedirect(byte[] data)
        {
            // Only the entity id travels, so the receiver looks the target up again; a negative
            // id, or no EntityManager, leaves the target null.
            int target = BitConverter.ToInt32(data, 0);
            return new DamageRedirectInfo
            {
                target = target >= 0 && EntityManager.instance != null ? EntityManager.instance.GetEntity(target) : null,
                manaCost = BitConverter.ToSingle(data, 4),
                dmgFactor = BitConverter.ToSingle(data, 8)
            };
        }

        /// <summary>Vectors and rotations travel as their floats, one after the other.</summary>
        private static byte[] Floats(params float[] values)
        {
            // Each float takes 4 bytes at offset index times 4, the same offsets Float reads, so
            // Float(data, 2) reads bytes 8 to 11.
            byte[] bytes = new byte[values.Length * 4];
            for (int i = 0; i < values.Length; i++)
                BitConverter.GetBytes(values[i]).CopyTo(bytes, i * 4);
            return bytes;
        }

        private static float Float(byte[] data, int index)
        {
            return BitConverter.ToSingle(data, index * 4);
        }

        private static byte[] SerializePlayer(object customObject)
        {
            IPlayer player = (IPlayer)customObject;
            // A PlayerInfo is written as is; any other IPlayer is first copied into a new
            // PlayerInfo, because the reader always rebuilds a PlayerInfo. Only the members listed
            // here survive that copy.
            PlayerInfo info = player as PlayerInfo;
            if (info == null)
            {
                info = new PlayerInfo
                {
                    Name = player.Name,
                    ID = player.ID,
                    IsReady = player.IsReady,
                    LoadingProgress = player.LoadingProgress,
                    CharacterName = player.CharacterName,
                    HeroID = player.HeroID,
                    Team = player.Team,
                    ClientVersion = player.ClientVersion,
                    PingValue = player.PingValue,
                    FpsValue = player.FpsValue,
                    SlotNumber = player.SlotNumber,
                    HeroParams = player.HeroParams,
                    UserDBID = player.UserDBID,
                    Mutagens = player.Mutagens,
                    Level = player.Level,
                    IsBot = player.IsBot,
                    IsSpectator = player.IsSpectator
                };
            }
            return Write(info, typeof(PlayerInfo));
        }

        private static object DeserializePlayer(byte[] data)
        {
            return Read(data, typeof(PlayerInfo));
        }

        private static byte[] SerializeHeroParams(object customObject)
        {
            return Write(customObject, typeof(HeroParams));
        }

        private static object DeserializeHeroParams(byte[] data)
        {
            return Read(data, typeof(HeroParams));
        }

        private static byte[] Write(object value, Type type)
        {
            // The writer is flushed before ToArray so every buffered byte is in the stream's
            // array.
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            WriteValue(writer, value, type);
            writer.Flush();
            return stream.ToArray();
        }

        private static object Read(byte[] data, Type type)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(data));
            return ReadValue(reader, type);
        }

        private static void WriteValue(BinaryWriter writer, object value, Type type)
        {
            // Reference types, including strings, arrays and lists, start with a presence flag; a
            // null writes only false and nothing more. Value types carry no flag.
            if (!type.IsValueType)
            {
                writer.Write(value != null);
                if (value == null)
                    return;
            }
            if (type.IsEnum)
            {
                // Enums always take 8 bytes as Int64, whatever their underlying type, and are
                // rebuilt with Enum.ToObject.
                writer.Write(Convert.ToInt64(value));
            }
            else if (type == typeof(string))
            {
                // BinaryWriter prefixes the string with its encoded byte length, so ReadString
                // knows where it ends.
                writer.Write((string)value);
            }
            else if (type == typeof(bool))
            {
                writer.Write((bool)value);
            }
            else if (type == typeof(byte))
            {
                writer.Write((byte)value);
            }
            else if (type == typeof(int))
            {
                writer.Write((int)value);
            }
            else if (type == typeof(long))
            {
                writer.Write((long)value);
            }
            else if (type == typeof(float))
            {
                writer.Write((float)value);
            }
            else if (type == typeof(double))
            {
                writer.Write((double)value);
            }
            else if (type.IsArray)
            {
                // Arrays write their length and then each element by the element type's rules.
                Array array = (Array)value;
                writer.Write(array.Length);
                foreach (object element in array)
                    WriteValue(writer, element, type.GetElementType());
            }
            else if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                // Generic lists work the same way, using the first type argument. A List<int> of
                // three numbers takes 1 flag byte, a 4-byte count and 12 bytes of values, 17 in
                // all.
                IList list = (IList)value;
                writer.Write(list.Count);
                foreach (object element in list)
                    WriteValue(writer, element, type.GetGenericArguments()[0]);
            }
            else
            {
                // Any other type is written as its public instance fields, then its public
                // properties that can be both read and written and take no index. ReadValue walks
                // the same two lists with the same filter, so any difference in members between
                // sender and receiver shifts every later byte.
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                    WriteValue(writer, field.GetValue(value), field.FieldType);
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                        WriteValue(writer, property.GetValue(value, null), property.PropertyType);
                }
            }
        }

        private static object ReadValue(BinaryReader reader, Type type)
        {
            // Mirrors WriteValue: the presence flag is read only for reference types, and false
            // means null with no further bytes.
            if (!type.IsValueType && !reader.ReadBoolean())
                return null;
            if (type.IsEnum)
                return Enum.ToObject(type, reader.ReadInt64());
            if (type == typeof(string))
                return reader.ReadString();
            if (type == typeof(bool))
                return reader.ReadBoolean();
            if (type == typeof(byte))
                return reader.ReadByte();
            if (type == typeof(int))
                return reader.ReadInt32();
            if (type == typeof(long))
                return reader.ReadInt64();
            if (type == typeof(float))
                return reader.ReadSingle();
            if (type == typeof(double))
                return reader.ReadDouble();
            if (type.IsArray)
            {
                // The length comes first, so the array is sized before its elements are read.
                Array array = Array.CreateInstance(type.GetElementType(), reader.ReadInt32());
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(ReadValue(reader, type.GetElementType()), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                // The list is made with its parameterless constructor and filled with count
                // elements.
                IList list = (IList)Activator.CreateInstance(type);
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                    list.Add(ReadValue(reader, type.GetGenericArguments()[0]));
                return list;
            }
            // Other types need a parameterless constructor; their members are then filled in the
            // order WriteValue wrote them.
            object result = Activator.CreateInstance(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                field.SetValue(result, ReadValue(reader, field.FieldType));
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    property.SetValue(result, ReadValue(reader, property.PropertyType), null);
            }
            return result;
        }
    }
}
