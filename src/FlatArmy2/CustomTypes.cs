/*
 * Teaches Photon how to turn Unity vectors and quaternions and several game types (armor and
 * weapon items, squad info, private messages, weapon props, special skill sets) into byte arrays
 * and back. Register binds each type to a code and a serializer/deserializer pair, which Photon
 * then calls when such values are sent or received. Writers use a BinaryWriter over a
 * MemoryStream, and each reader must mirror its writer's exact field order, so a change on one
 * side must be made on the other. Nested values travel as length-prefixed blocks whose counts are
 * checked by ReadLength before use. Enum-keyed sets are written by walking every enum value in
 * order, so both peers need identical enum definitions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

using ExitGames.Client.Photon;
using DalriVex.FlatArmy2.Character;
using DalriVex.FlatArmy2.Character.Inventory;
using DalriVex.FlatArmy2.Interface;
using DalriVex.FlatArmy2.Stuff;

namespace DalriVex.FlatArmy2
{
    public static class CustomTypes
    {
        /// <summary>
        /// Must run before Photon sends or receives any of these types. Each call binds a type to a
        /// one-byte code that sending and receiving clients must agree on, and the ten codes used
        /// here are all distinct.
        /// </summary>
        public static void Register()
        {
            PhotonPeer.RegisterType(typeof(Vector2), 87, SerializeVector2, DeserializeVector2);
            PhotonPeer.RegisterType(typeof(Vector3), 86, SerializeVector3, DeserializeVector3);
            PhotonPeer.RegisterType(typeof(Quaternion), 81, SerializeQuaternion, DeserializeQuaternion);
            PhotonPeer.RegisterType(typeof(ArmorItem), 65, SerializeArmorItem, DeserializeArmorItem);
            PhotonPeer.RegisterType(typeof(WeaponItem), 119, SerializeWeaponItem, DeserializeWeaponItem);
            PhotonPeer.RegisterType(typeof(SquadPlayerInfo), 83, SerializeSquadPlayer, DeserializeSquadPlayer);
            PhotonPeer.RegisterType(typeof(SquadGameInfo), 103, SerializeSquadInfo, DeserializeSquadInfo);
            PhotonPeer.RegisterType(typeof(PrivateMessage), 112, SerializePrivate, DeserializePrivate);
            PhotonPeer.RegisterType(typeof(StuffWeapon.Props), 80, SerializeStuffWeaponProps, DeserializeStuffWeaponProps);
            PhotonPeer.RegisterType(typeof(SpecialSkillDataDictionary), 68, SerializeSpecialSkills, DeserializeSpecialSkills);
        }

        /// <summary>
        /// Writes one entry per SpecialSkillEnum value in enum order: a false flag for an absent
        /// skill, or a true flag followed by the skill type and damage type as single bytes and
        /// then the two values. Example: with three enum values and only the middle one present,
        /// the stream is false, then true plus its fields, then false.
        /// </summary>
        private static byte[] SerializeSpecialSkills(object customobject)
        {
            SpecialSkillDataDictionary skills = customobject as SpecialSkillDataDictionary;

            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                foreach (var skill in Helper.GetEnumValues<SpecialSkillEnum>())
                {
                    if (skills.ContainsKey(skill))
                    {
                        bw.Write(true);
                        bw.Write((byte)skills[skill].Type);
                        bw.Write((byte)skills[skill].DamageType);
                        bw.Write(skills[skill].Value1);
                        bw.Write(skills[skill].Value2);
                    }
                    else
                    {
                        bw.Write(false);
                    }
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Produces a fixed-size block with one float per EquipPropsEnum value in enum order. Props
        /// missing from the dictionary are written as 0f, so after a round trip every prop is
        /// present and the missing ones read back as zero.
        /// </summary>
        private static byte[] SerializeStuffWeaponProps(object customobject)
        {
            StuffWeapon.Props props = customobject as StuffWeapon.Props;

            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                foreach (var prop in Helper.GetEnumValues<EquipPropsEnum>())
                {
                    if (props.ContainsKey(prop))
                    {
                        bw.Write(props[prop]);
                    }
                    else
                    {
                        bw.Write(0f);
                    }
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes the message type as an int, then a body chosen by that type. A squad invite
        /// embeds the serialized SquadGameInfo behind an int length, text uses BinaryWriter's
        /// length-prefixed string, and any other type ends after the type field.
        /// </summary>
        private static byte[] SerializePrivate(object customobject)
        {
            PrivateMessage msg = customobject as PrivateMessage;

            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                bw.Write((int)msg.Type);

                byte[] bytes = new byte[0];

                switch (msg.Type)
                {
                    case PrivateMessage.TypeEnum.InviteToSquad:
                        bytes = SerializeSquadInfo(msg.Message);
                        // The length prefix lets DeserializePrivate cut out exactly the squad
                        // block before parsing it.
                        bw.Write(bytes.Length);
                        bw.Write(bytes);
                        break;
                    case PrivateMessage.TypeEnum.Text:
                        bw.Write((string)msg.Message);
                        break;
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes map key, master, channel name and room name as strings, then the game type as an
        /// int. After those comes the player count, and each player follows as an int length and
        /// that player's own bytes.
        /// </summary>
        private static byte[] SerializeSquadInfo(object customobject)
        {
            SquadGameInfo info = customobject as SquadGameInfo;

            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                bw.Write(info.MapKey);
                bw.Write(info.Master);
                bw.Write(info.ChannelName);
                bw.Write(info.RoomName);
                bw.Write((int)info.GameType);

                bw.Write(info.Players.Count);
                for (int i = 0; i < info.Players.Count; ++i)
                {
                    byte[] playerInfo = SerializeSquadPlayer(info.Players[i]);
                    bw.Write(playerInfo.Length);
                    bw.Write(playerInfo);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Four fields in fixed order: nickname string, status as int, team, level.
        /// DeserializeSquadPlayer reads them back in the same order.
        /// </summary>
        private static byte[] SerializeSquadPlayer(object customobject)
        {
            SquadPlayerInfo player = customobject as SquadPlayerInfo;

            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                bw.Write(player.Nickname);
                bw.Write((int)player.Status);
                bw.Write(player.Team);
                bw.Write(player.Level);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Only the armor's stuff id and level are sent. The receiver rebuilds the item from its
        /// own armor catalog.
        /// </summary>
        private static byte[] SerializeArmorItem(object customobject)
        {
            ArmorItem item = customobject as ArmorItem;

            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                bw.Write(item.StuffArmor.StuffId);
                bw.Write((int)item.Level);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Looks the id up in StuffHolder.StuffArmor. An unknown id logs an error and returns null
        /// without reading the level, so the caller gets a null item rather than an exception.
        /// </summary>
        private static object DeserializeArmorItem(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                var stuffId = br.ReadInt32();
                var stuff = StuffHolder.StuffArmor.FirstOrDefault(a => a.StuffId == stuffId);

                if (stuff == null)
                {
                    Debug.LogError("Can't find armor with id " + stuffId);
                    return null;
                }

                // The looked-up entry only serves as an existence check. The item itself is built
                // from the id.
                ArmorItem result = new ArmorItem(stuffId);
                result.Level = br.ReadInt32();
                return result;
            }
        }

        /// <summary>
        /// Layout: stuff id, level as int, the token count, then each active token in list order.
        /// </summary>
        private static byte[] SerializeWeaponItem(object customobject)
        {
            WeaponItem item = customobject as WeaponItem;

            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                bw.Write(item.StuffId);
                bw.Write((int)item.Level);
                bw.Write(item.ActiveTokens.Count);
                item.ActiveTokens.ForEach((tid) => bw.Write(tid));
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Mirrors SerializeSpecialSkills by reading one flag per enum value in enum order. A
        /// present entry is keyed by the type byte read from the stream, not by the loop variable,
        /// so the loop only decides how many flags are read.
        /// </summary>
        private static object DeserializeSpecialSkills(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                var result = new SpecialSkillDataDictionary();

                foreach (var skill in Helper.GetEnumValues<SpecialSkillEnum>())
                {
                    bool exist = br.ReadBoolean();
                    if (exist)
                    {
                        SpecialSkillEnum type = (SpecialSkillEnum)br.ReadByte();
                        var skillData = new SpecialSkillData
                        {
                            Type = type,
                            DamageType = (DamageTypeEnum)br.ReadByte(),
                            Value1 = br.ReadSingle(),
                            Value2 = br.ReadSingle()
                        };
                        result[type] = skillData;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Reads exactly one float per EquipPropsEnum value, so the block must come from
        /// SerializeStuffWeaponProps built against the same enum. A shorter block makes ReadSingle
        /// throw at the end of the stream.
        /// </summary>
        private static object DeserializeStuffWeaponProps(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                var result = new StuffWeapon.Props();
                foreach (var prop in Helper.GetEnumValues<EquipPropsEnum>())
                {
                    result[prop] = br.ReadSingle();
                }
                return result;
            }
        }

        /// <summary>
        /// Reads the type, then the matching body. For any other type, Message stays at the new
        /// object's default.
        /// </summary>
        private static object DeserializePrivate(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                var result = new PrivateMessage();
                result.Type = (PrivateMessage.TypeEnum)br.ReadInt32();

                switch (result.Type)
                {
                    case PrivateMessage.TypeEnum.InviteToSquad:
                        // Element size 1 because this length counts bytes. A squad block claiming
                        // more bytes than the message still holds is rejected.
                        var infolen = ReadLength(br, 1);
                        result.Message = DeserializeSquadInfo(br.ReadBytes(infolen));
                        break;
                    case PrivateMessage.TypeEnum.Text:
                        result.Message = br.ReadString();
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Reads fields in the order SerializeSquadInfo writes them.
        /// </summary>
        private static object DeserializeSquadInfo(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                var result = new SquadGameInfo();
                result.MapKey = br.ReadString();
                result.Master = br.ReadString();
                result.ChannelName = br.ReadString();
                result.RoomName = br.ReadString();
                result.GameType = (GameTypeEnum)br.ReadInt32();

                // Element size 4 because each player takes at least its own 4-byte length prefix.
                // A count above remaining/4 cannot be valid and is rejected before the loop
                // starts.
                var playerCount = ReadLength(br, 4);
                for (int i = 0; i < playerCount; ++i)
                {
                    // Each player block is length-checked against the bytes left and parsed from
                    // its own array. A malformed player block therefore fails inside that array
                    // instead of reading into the next player.
                    var playerInfoLength = ReadLength(br, 1);
                    result.Players.Add((SquadPlayerInfo)DeserializeSquadPlayer(br.ReadBytes(playerInfoLength)));
                }

                return result;
            }
        }

        private static object DeserializeSquadPlayer(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                var result = new SquadPlayerInfo();
                result.Nickname = br.ReadString();
                result.Status = (SquadPlayerStatusEnum)br.ReadInt32();
                result.Team = br.ReadInt32();
                result.Level = br.ReadInt32();
                return result;
            }
        }

        /// <summary>
        /// Applies the same lookup and the same null-on-unknown-id rule as DeserializeArmorItem,
        /// against StuffHolder.StuffWeapons. The item starts from WeaponItem.GetSimpleWeapon, then
        /// gets the sent level and token list.
        /// </summary>
        private static object DeserializeWeaponItem(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                var stuffId = br.ReadInt32();
                var stuff = StuffHolder.StuffWeapons.FirstOrDefault(a => a.StuffId == stuffId);

                if (stuff == null)
                {
                    Debug.LogError("Can't find weapon with id " + stuffId);
                    return null;
                }

                WeaponItem result = WeaponItem.GetSimpleWeapon(stuffId);
                result.Level = br.ReadInt32();
                // Tokens are read as 4-byte ints, so the count is checked against remaining/4
                // before it sets the list's capacity.
                var tokenCount = ReadLength(br, 4);
                var tokens = new List<int>(tokenCount);
                for (int i = 0; i < tokenCount; ++i)
                {
                    tokens.Add(br.ReadInt32());
                }
                result.ActiveTokens = tokens;
                return result;
            }
        }

        /// <summary>
        /// Reads an int32 count and checks it against the bytes still unread, divided by the
        /// minimum size of one element. Example: with 20 bytes left and elementSize 4, at most 5 is
        /// allowed, while 6 or any negative value throws InvalidDataException. Remaining is
        /// measured after the count itself is read, so it excludes those 4 bytes.
        /// </summary>
        private static int ReadLength(BinaryReader br, int elementSize)
        {
            var length = br.ReadInt32();
            var remaining = br.BaseStream.Length - br.BaseStream.Position;
            if (length < 0 || length > remaining / elementSize)
            {
                throw new InvalidDataException("Invalid length " + length);
            }
            return length;
        }

        #region Vector

        /// <summary>
        /// Three floats x, y, z, 12 bytes in BinaryWriter's little-endian format, read back in the
        /// same order by DeserializeVector3.
        /// </summary>
        private static byte[] SerializeVector3(object customobject)
        {
            var vector = (Vector3)customobject;
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                bw.Write(vector.x);
                bw.Write(vector.y);
                bw.Write(vector.z);
                return ms.ToArray();
            }
        }

        private static object DeserializeVector3(byte[] bytes)
        {
            Vector3 vector = new Vector3();
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                vector.x = br.ReadSingle();
                vector.y = br.ReadSingle();
                vector.z = br.ReadSingle();
            }
            return vector;
        }

        /// <summary>
        /// Two floats x and y, 8 bytes, matching DeserializeVector2's read order.
        /// </summary>
        private static byte[] SerializeVector2(object customobject)
        {
            var vector = (Vector2)customobject;
            using (var ms = new MemoryStream())
            using (var bw = new BinaryWriter(ms))
            {
                bw.Write(vector.x);
                bw.Write(vector.y);
                return ms.ToArray();
            }
        }

        private static object DeserializeVector2(byte[] bytes)
        {
            Vector2 vector = new Vector2();
            using (var ms = new MemoryStream(bytes))
            using (var br = new BinaryReader(ms))
            {
                vector.x = br.ReadSingle();
                vector.y = br.ReadSingle();
            }
            return vector;
        }

        /// <summary>
        /// Fills a fixed 16-byte array in w, x, y, z order at offsets 0, 4, 8 and 12. The
        /// MemoryStream writes straight into that array, so the array itself is returned. Byte
        /// order here follows BitConverter rather than BinaryWriter.
        /// </summary>
        public static byte[] SerializeQuaternion(object customobject) {
            UnityEngine.Quaternion quaternion = (UnityEngine.Quaternion)customobject;
            byte[] bytes = new byte[4 * 4];
            using (MemoryStream ms = new MemoryStream(bytes)) {
                ms.Write(BitConverter.GetBytes(quaternion.w), 0, 4);
                ms.Write(BitConverter.GetBytes(quaternion.x), 0, 4);
                ms.Write(BitConverter.GetBytes(quaternion.y), 0, 4);
                ms.Write(BitConverter.GetBytes(quaternion.z), 0, 4);

            }
            return bytes;
        }


        /// <summary>
        /// Reads four floats at the offsets SerializeQuaternion uses. Input shorter than 16 bytes
        /// makes BitConverter throw.
        /// </summary>
        public static object DeserializeQuaternion(byte[] bytes) {
            return new Quaternion() {
                w = BitConverter.ToSingle(bytes, 0),
                x = BitConverter.ToSingle(bytes, 4),
                y = BitConverter.ToSingle(bytes, 8),
                z = BitConverter.ToSingle(bytes, 12)
            };
        }
        #endregion
    }
}
