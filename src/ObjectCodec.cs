/*
 * Static helpers that turn game data into byte arrays and back, using BEBinaryWriter and
 * BEBinaryReader over MemoryStreams. Each encoder writes fields into a fresh buffer in a fixed
 * order and finishes with byteBufferToArray. Each decoder reads the same fields in the same order,
 * from a wrapped byte array or from a reader the caller has positioned. Most decoders return null
 * on null input, and the list decoders loop until PeekChar reports the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
public class ObjectCodec {

    /// <summary>
    /// Capacity 5000 only presizes the stream; it grows as needed and its length follows what is
    /// written.
    /// </summary>
    private static BEBinaryWriter PreparePackBuffer() {
        return new BEBinaryWriter(new MemoryStream(5000));
    }

    private static BEBinaryReader PrepareUnpackBuffer(byte[] data) {
        return new BEBinaryReader(new MemoryStream(data));
    }

    /// <summary>
    /// Trims the stream to the write position, rewinds, and copies out exactly that many bytes.
    /// Writing one int leaves Position at 4 and gives a 4-byte array.
    /// </summary>
    private static byte[] byteBufferToArray(BEBinaryWriter byteBuffer) {
        byteBuffer.BaseStream.SetLength(byteBuffer.BaseStream.Position);
        byteBuffer.BaseStream.Position = 0;
        var byteData = new byte[byteBuffer.BaseStream.Length - byteBuffer.BaseStream.Position];
        byteBuffer.BaseStream.Read(byteData, 0, byteData.Length);
        return byteData;
    }

    /// <summary>
    /// Layout: int player id, six floats (at, then eye), then three int zeros, 40 bytes in all.
    /// </summary>
    private static void encode(BEBinaryWriter byteBuffer, MultiplayerCamera camera) {
        byteBuffer.Write(camera.playerId);
        byteBuffer.Write(camera.at.x);
        byteBuffer.Write(camera.at.y);
        byteBuffer.Write(camera.at.z);
        byteBuffer.Write(camera.eye.x);
        byteBuffer.Write(camera.eye.y);
        byteBuffer.Write(camera.eye.z);
        byteBuffer.Write(0);
        byteBuffer.Write(0);
        byteBuffer.Write(0);
    }

    /// <summary>
    /// The at vector is shifted on read: x becomes 0.5 minus the stored value and z becomes the
    /// stored value minus 0.5, so stored x 0.2 and z 1.0 give 0.3 and 0.5. Eye is taken unchanged.
    /// The three trailing 4-byte values are read and dropped to keep alignment.
    /// </summary>
    public static void decode(BEBinaryReader byteBuffer, MultiplayerCamera camera) {
        camera.playerId = byteBuffer.ReadInt32();
        var atX = 0.5f - byteBuffer.ReadSingle();
        var atY = byteBuffer.ReadSingle();
        var atZ = byteBuffer.ReadSingle() - 0.5f;
        camera.at = new Vector3(atX, atY, atZ);
        var eyeX = byteBuffer.ReadSingle();
        var eyeY = byteBuffer.ReadSingle();
        var eyeZ = byteBuffer.ReadSingle();
        camera.eye = new Vector3(eyeX, eyeY, eyeZ);
        byteBuffer.ReadSingle();
        byteBuffer.ReadSingle();
        byteBuffer.ReadSingle();
    }

    /// <summary>
    /// Full player record: id, name, 16-bit skin, then the 40-byte camera block; decodeInfo reads
    /// the same record without the camera.
    /// </summary>
    public static void decode(BEBinaryReader byteBuffer, PlayerInfo player) {
        player.Id = byteBuffer.ReadInt32();
        player.Name = BufferUtils.ReadStr(byteBuffer);        
        player.SkinId = byteBuffer.ReadInt16();
        var camera = new MultiplayerCamera();
        decode(byteBuffer, camera);
        player.Camera = camera;
    }

    public static void decodeInfo(BEBinaryReader byteBuffer, PlayerInfo player) {
        player.Id = byteBuffer.ReadInt32();
        player.Name = BufferUtils.ReadStr(byteBuffer);
        player.SkinId = byteBuffer.ReadInt16();
        
    }

    /// <summary>
    /// Reads the chunk pair, then 12-byte block records until PeekChar reports the end, so the
    /// reader must hold exactly one pack.
    /// </summary>
    public static ModifiedBlockPack DecodeBlocks(BEBinaryReader data) {
        if (data == null) return null;
        int x = data.ReadInt32();
        int z = data.ReadInt32();
        var blocks = new List<BlockInfo>();
        while (data.PeekChar() != -1)
        {
            blocks.Add(DecodeBlockInfo(data));
        }
        return new ModifiedBlockPack(blocks, x, z);
    }

    /// <summary>
    /// Stops at end of stream or when bytesRead reaches length. bytesRead starts at 11 for the
    /// header (two ints, a short and a byte), and each room adds 20 plus its name's character
    /// count. A length of 0 reads no rooms.
    /// </summary>
    public static RoomsPacket DecodeRoomsPacket(BEBinaryReader dis, int length) {
        var fromIndex = dis.ReadInt32();
        var count = dis.ReadInt32();
        var initRoomlistSize = dis.ReadInt16();
        var sortType = dis.ReadByte();
        var list = new List<RoomPack>();
        var bytesRead = 11;
        while (dis.PeekChar() != -1 && length != 0 && bytesRead < length) {
            RoomPack roomPack = new RoomPack{
            Id = dis.ReadInt32(),
            Name = IOUtils.getStr(dis),
            HasPassword = ((int)dis.ReadByte() == 1),
            UserCount = dis.ReadInt16(),
            MaxUserCount = dis.ReadInt16(),
            EntrancesNumber = dis.ReadInt32(),
            Rating = dis.ReadInt32(),
            IsReadOnly = ((int)dis.ReadByte() == 1)};
            bytesRead += 20 + ((roomPack.Name != null) ? roomPack.Name.Length : 0);
            list.Add(roomPack);
        }
        return new RoomsPacket(list, fromIndex, count, sortType, initRoomlistSize);
    }

    public static void encode(BEBinaryWriter byteBuffer, PlayerInfo player, string clientVersion) {
        if(player == null) return;
        byteBuffer.Write(player.Id);
        BufferUtils.writeStr(byteBuffer, player.Name, true);
        // The skin is folded by client version: above 2.4 it is sent whole, above 2.1 modulo 10,
        // otherwise modulo 3. Skin 14 goes out as 14, 4 or 2 respectively.
        if (ClientVersionUtil.isVersionGreaterThan(clientVersion, "2.4"))
            byteBuffer.Write(player.SkinId);
        else if (ClientVersionUtil.isVersionGreaterThan(clientVersion, "2.1"))
            byteBuffer.Write((short)(player.SkinId % 10));
        else byteBuffer.Write((short)(player.SkinId % 3));
        encode(byteBuffer, player.Camera);
    }

    /// <summary>
    /// Loops over full player records (with camera) until the data ends; a null array gives null
    /// and an empty one an empty list.
    /// </summary>
    public static List<PlayerInfo> DecodePlayers(byte[] data) {
        if(data == null) {
            return null;
        }
        var unpackBuffer = PrepareUnpackBuffer(data);
        var list = new List<PlayerInfo>();
        while (unpackBuffer.PeekChar() != -1) {
            var player = new PlayerInfo();
            decode(unpackBuffer, player);
            list.Add(player);
        }
        return list;
    }

    public static byte[] encodeCheckVersion(string marketName, int buildNumber) {
        var packBuffer = PreparePackBuffer();
        BufferUtils.writeStr(packBuffer, marketName, true);
        packBuffer.Write(buildNumber);
        return byteBufferToArray(packBuffer);
    }

    /// <summary>
    /// Field order must match decodeLoginRequest: the empty string fills the slot read there as
    /// androidApiLevel, and marketName follows everything the decoder reads.
    /// </summary>
    public static byte[] encodeLoginRequest(string playerName, short skinType, string clientVersion, string deviceId, string deviceName, string osVersion, string marketName)
    {
        if (playerName == null) return null;
        var byteBuffer = PreparePackBuffer();
        BufferUtils.writeStr(byteBuffer, playerName, true);
        byteBuffer.Write(skinType);
        BufferUtils.writeStr(byteBuffer, clientVersion, true);
        BufferUtils.writeStr(byteBuffer, deviceId, true);
        BufferUtils.writeStr(byteBuffer, deviceName, true);
        BufferUtils.writeStr(byteBuffer, osVersion, true);
        BufferUtils.writeStr(byteBuffer, String.Empty, true);
        BufferUtils.writeStr(byteBuffer, marketName, true);
        return byteBufferToArray(byteBuffer);
    }

    public static byte[] encodeLoginRequest(string playerName, short skinType) {
        if(playerName == null) {
            return null;
        }
        var packBuffer = PreparePackBuffer();
        BufferUtils.writeStr(packBuffer, playerName, true);
        packBuffer.Write(skinType);
        return byteBufferToArray(packBuffer);
    }

    /// <summary>
    /// A record that ends right after the skin is taken as client version 2.0 with no device
    /// fields. Device name, OS version and androidApiLevel are read only above 2.1. A null name
    /// returns null. The byte[] overload repeats this logic.
    /// </summary>
    public static Login decodeLoginRequest(BEBinaryReader byteBuffer) {
        if (byteBuffer == null) return null;
        var login = new Login();
        login.playerName = BufferUtils.ReadStr(byteBuffer);
        if (login.playerName == null) {
            return null;
        }
        login.skin = byteBuffer.ReadInt16();
        if (byteBuffer.BaseStream.Position == byteBuffer.BaseStream.Length) {
            login.clientVersion = "2.0";
        }
        else {
            login.clientVersion = BufferUtils.ReadStr(byteBuffer);
            login.deviceId = BufferUtils.ReadStr(byteBuffer);
            if (ClientVersionUtil.isVersionGreaterThan(login.clientVersion, "2.1")) {
                login.deviceName = BufferUtils.ReadStr(byteBuffer);
                login.osVersion = BufferUtils.ReadStr(byteBuffer);
                login.androidApiLevel = BufferUtils.ReadStr(byteBuffer);
            }
        }
        return login;
    }

    public static Login decodeLoginRequest(byte[] data) {
        if (data == null) return null;
        var unpackBuffer = PrepareUnpackBuffer(data);
        var login = new Login ();
        login.playerName = BufferUtils.ReadStr(unpackBuffer);
        if (login.playerName == null) {
            return null;
        }
        login.skin = unpackBuffer.ReadInt16();
        if (unpackBuffer.BaseStream.Position == unpackBuffer.BaseStream.Length) {
            login.clientVersion = "2.0";
        }
        else {
            login.clientVersion = BufferUtils.ReadStr(unpackBuffer);
            login.deviceId = BufferUtils.ReadStr(unpackBuffer);
            if (ClientVersionUtil.isVersionGreaterThan(login.clientVersion, "2.1")) {
                login.deviceName = BufferUtils.ReadStr(unpackBuffer);
                login.osVersion = BufferUtils.ReadStr(unpackBuffer);
                login.androidApiLevel = BufferUtils.ReadStr(unpackBuffer);
            }
        }
        return login;
    }

    public static byte[] encode(int id) {
        var packBuffer = PreparePackBuffer();
        packBuffer.Write(id);
        return byteBufferToArray(packBuffer);
    }

    /// <summary>
    /// Reads only the first int; any further bytes are ignored.
    /// </summary>
    public static int? decodeInt(byte[] data) {
        
        if(data == null) {
            return null;
        }
        var unpackBuffer = PrepareUnpackBuffer(data);
        return unpackBuffer.ReadInt32();
    }

    public static byte[] encodeMove(int playerId, byte[] byteArray) {
        var packBuffer = PreparePackBuffer();
        packBuffer.Write(playerId);
        packBuffer.Write(byteArray);
        return byteBufferToArray(packBuffer);
    }
    public static byte[] encode(MultiplayerCamera camera) {
        var packBuffer = PreparePackBuffer();
        encode(packBuffer, camera);
        return byteBufferToArray(packBuffer);
    }

    public static MultiplayerCamera decodeCamera(byte[] data) {
        if(data == null) {
            return null;
        }
        return decodeCamera(PrepareUnpackBuffer(data));
    }

    public static MultiplayerCamera decodeCamera(BEBinaryReader byteBuffer) {
        if (byteBuffer == null) {
            return null;
        }
        var camera = new MultiplayerCamera();
        decode(byteBuffer, camera);
        return camera;
    }

    /// <summary>
    /// Writes 14 bytes: five shorts, then blockType, blockData, prevBlockType and prevBlockData, an
    /// order that differs from the parameter list.
    /// </summary>
    public static byte[] EncodeBlockInfo(short x, short y, short z, short chunkX, short chunkZ, byte blockType, byte prevBlockType, byte blockData, byte prevBlockData) {
        var packBuffer = PreparePackBuffer();
        packBuffer.Write(x);
        packBuffer.Write(y);
        packBuffer.Write(z);
        packBuffer.Write(chunkX);
        packBuffer.Write(chunkZ);
        packBuffer.Write(blockType);
        packBuffer.Write(blockData);
        packBuffer.Write(prevBlockType);
        packBuffer.Write(prevBlockData);
        return byteBufferToArray(packBuffer);
    }

    /// <summary>
    /// Reads 12 bytes, five shorts then blockType and BlockData; DecodeBlocks steps by this record
    /// size.
    /// </summary>
    public static BlockInfo DecodeBlockInfo(BEBinaryReader byteBuffer) {
        if (byteBuffer == null) {
            return null;
        }
        return new BlockInfo {
            x = byteBuffer.ReadInt16(),
            y = byteBuffer.ReadInt16(),
            z = byteBuffer.ReadInt16(),
            chunkX = byteBuffer.ReadInt16(),
            chunkZ = byteBuffer.ReadInt16(),
            blockType = byteBuffer.ReadByte(),
            BlockData = byteBuffer.ReadByte()
        };
    }



    /// <summary>
    /// Five bytes: int player id then the action byte, which decodePlayerAction reads back in that
    /// order.
    /// </summary>
    public static byte[] EncodePlayerAction(int playerId, byte action) {
        var packBuffer = PreparePackBuffer();
        packBuffer.Write(playerId);
        packBuffer.Write(action);
        return byteBufferToArray(packBuffer);
    }

    public static PlayerAction decodePlayerAction(byte[] data) {
        if(data == null) {
            return null;
        }
        var unpackBuffer = PrepareUnpackBuffer(data);
        var playerAction = new PlayerAction();
        playerAction.playerId = unpackBuffer.ReadInt32();
        playerAction.action = unpackBuffer.ReadByte();
        return playerAction;
    }

    /// <summary>
    /// The read-only flag is one byte, 1 or 0.
    /// </summary>
    public static byte[] encodeRoom(string roomName, string password, bool isReadOnly = false) {
        var packBuffer = PreparePackBuffer();
        BufferUtils.writeStr(packBuffer, roomName, true);
        BufferUtils.writeStr(packBuffer, password, true);
        packBuffer.Write((byte) (isReadOnly ? 1 : 0));
        return byteBufferToArray(packBuffer);
    }

    public static RoomPack DecodeRoom(byte[] data) {
        if(data == null) {
            return null;
        }
        return DecodeRoom(PrepareUnpackBuffer(data));
    }

    /// <summary>
    /// Reads name and password only; the read-only byte that encodeRoom writes after them is left
    /// unread.
    /// </summary>
    public static RoomPack DecodeRoom(BEBinaryReader byteBuffer) {
        if (byteBuffer == null) {
            return null;
        }
        return new RoomPack {
            Name = BufferUtils.ReadStr(byteBuffer),
            Password = BufferUtils.ReadStr(byteBuffer)
        };
    }

    /// <summary>
    /// Type byte then start index, the order decodeRoomlistRequest reads.
    /// </summary>
    public static byte[] encodeRoomlistRequest(byte roomlistType, int fromIndex) {
        var packBuffer = PreparePackBuffer();
        packBuffer.Write(roomlistType);
        packBuffer.Write(fromIndex);
        return byteBufferToArray(packBuffer);
    }

    /// <summary>
    /// Writes the strings in argument order; with no arguments the result is an empty array.
    /// </summary>
    public static byte[] EncodeString (params string[] strings)
    {
        var packBuffer = PreparePackBuffer();
        for (var i = 0; i < strings.Length; i++)
            BufferUtils.writeStr(packBuffer, strings[i], true);
        return byteBufferToArray(packBuffer);
    }

    public static RoomlistRequest decodeRoomlistRequest(byte[] data) {
        if(data == null) {
            return null;
        }
        return decodeRoomlistRequest(PrepareUnpackBuffer(data));
    }

    public static RoomlistRequest decodeRoomlistRequest(BEBinaryReader byteBuffer) {
        if (byteBuffer == null) {
            return null;
        }
        return new RoomlistRequest {
            roomlistType = byteBuffer.ReadByte(),
            fromIndex = byteBuffer.ReadInt32()
        };
    }

    /// <summary>
    /// Search text then start index, the order decodeRoomSearchRequest reads.
    /// </summary>
    public static byte[] EncodeRoomSearchRequest(string searchString, int fromIndex) {
        var packBuffer = PreparePackBuffer();
        BufferUtils.writeStr(packBuffer, searchString, true);
        packBuffer.Write(fromIndex);
        return byteBufferToArray(packBuffer);
    }

    public static RoomSearchRequest decodeRoomSearchRequest(byte[] data) {
        if(data == null) {
            return null;
        }
        return decodeRoomSearchRequest(PrepareUnpackBuffer(data));
    }

    public static RoomSearchRequest decodeRoomSearchRequest(BEBinaryReader byteBuffer) {
        if (byteBuffer == null) {
            return null;
        }
        var roomSearchRequest = new RoomSearchRequest();
        roomSearchRequest.searchString = BufferUtils.ReadStr(byteBuffer);
        roomSearchRequest.fromIndex = byteBuffer.ReadInt32();
        return roomSearchRequest;
    }

    public static byte[] encodeReportAbuse(int enemyId, string abuseText) {
        var packBuffer = PreparePackBuffer();
        packBuffer.Write(enemyId);
        BufferUtils.writeStr(packBuffer, abuseText, true);
        return byteBufferToArray(packBuffer);
    }

    public static byte[] EncodeBool(bool value) {
        var packBuffer = PreparePackBuffer();
        packBuffer.Write(value);
        return byteBufferToArray(packBuffer);
    }
}
