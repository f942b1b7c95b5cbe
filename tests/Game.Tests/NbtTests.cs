/*
 * Round-trips NBT data through NbtFileProcessor. One processor builds a tree and saves it, and a
 * fresh processor loads it back and checks it with "//" path queries. The first test covers a
 * chunk saved into a region folder. The second covers a gzip-compressed level file written over a
 * longer existing file, and checks how queries behave on absent or mistyped tags. Each test works
 * in its own new directory under the temp path.
 */
using System.Collections.Generic;
using System.IO;
using LibNbt;
using LibNbt.Tags;
using Xunit;

public class NbtTests
{
	private static string NewDir()
	{
		// The random file name keeps repeated or parallel runs from sharing a directory.
		var dir = Path.Combine(Path.GetTempPath(), "nbt-" + Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return dir;
	}

	[Fact]
	public void ChunkWrittenToRegionFileReadsBackThroughProcessor()
	{
		var dir = NewDir();
		var blocks = new byte[] { 1, 2, 3, 250 };
		var saver = new NbtFileProcessor();
		// The chunk is keyed by (33, 2). Its Level compound holds the coordinates, the block bytes
		// and one entity. The entity list is declared as TAG_Compound because its entries are
		// unnamed compounds.
		saver.CreateFile(new Vector2i(33, 2)).RootTag.Tags.Add(new NbtCompound("Level", new List<NbtTag>
		{
			new NbtInt("xPos", 33),
			new NbtInt("zPos", 2),
			new NbtByteArray("Blocks", blocks),
			new NbtList("Entities", new List<NbtTag>
			{
				new NbtCompound(string.Empty, new List<NbtTag> { new NbtString("id", "Cow"), new NbtShort("Health", 7) })
			}, NbtTagType.TAG_Compound)
		}));
		// SaveFile takes only the directory; the chunk is written into a region file inside it.
		saver.SaveFile(dir);

		var loader = new NbtFileProcessor();
		// The test expects chunk (33, 2) to live in the region file named for (1, 0).
		using (var stream = File.OpenRead(dir + FileBase.GetFileName(new Vector2i(1, 0))))
		{
			// The flag is false here and true for the gzip level file below. The position says
			// which chunk of the region to read.
			loader.LoadFile(stream, false, new Vector2i(33, 2));
		}

		// Loaded files are keyed by the position given to LoadFile.
		var chunk = loader.NbtFiles[new Vector2i(33, 2)];
		Assert.Equal(new Vector2i(33, 2), chunk.Coords);
		Assert.Equal(blocks, chunk.Query<NbtByteArray>("//Level/Blocks").Value);
		var cow = chunk.Query<NbtList>("//Level/Entities").Tags[0];
		// Queries on a list entry start from that entry, so "//id" finds the cow's own tag.
		Assert.Equal("Cow", cow.Query<NbtString>("//id").Value);
		Assert.Equal(7, cow.Query<NbtShort>("//Health").Value);
	}

	[Fact]
	public void GzipFileRoundTripsAndMissingTagsReadAsAbsent()
	{
		var path = Path.Combine(NewDir(), "level.dat");
		// The file starts 4096 bytes long, so any bytes the save fails to overwrite would show up
		// in the length check below.
		File.WriteAllBytes(path, new byte[4096]);	// an earlier, longer save of the same file
		var saver = new NbtFileProcessor();
		saver.CreateFile().RootTag.Tags.Add(new NbtCompound("Data", new List<NbtTag>
		{
			new NbtLong("RandomSeed", 1234567890123L),
			new NbtCompound("Player", new List<NbtTag>
			{
				new NbtList("Pos", new List<NbtTag> { new NbtDouble(string.Empty, 1.5), new NbtDouble(string.Empty, -64.25) }, NbtTagType.TAG_Double)
			})
		}));
		saver.SaveCompressedFile(path);
		var fresh = Path.Combine(NewDir(), "level.dat");
		saver.SaveCompressedFile(fresh);
		Assert.Equal(new FileInfo(fresh).Length, new FileInfo(path).Length);	// nothing of the earlier save is left behind

		var loader = new NbtFileProcessor();
		using (var stream = File.OpenRead(path))
		{
			// No positions, as SavedGame and SavedChunks load: reading ends with the stream.
			loader.LoadFile(stream, true);
		}

		// No Level/xPos in this file: Coords falls back to zero, so it is keyed at Zero.
		var file = loader.NbtFiles[Vector2i.Zero];
		Assert.Equal(1234567890123L, file.Query<NbtLong>("//Data/RandomSeed").Value);
		Assert.Equal(-64.25, ((NbtDouble)file.Query<NbtList>("//Data/Player/Pos").Tags[1]).Value);
		// A missing path makes Query throw, while Contains answers false instead.
		Assert.Throws<KeyNotFoundException>(() => file.Query<NbtInt>("//Data/MapType"));
		Assert.False(file.Contains<NbtInt>("//Data/MapType"));
		// Contains also checks the tag type: RandomSeed exists but is an NbtLong, so it does not
		// count as an NbtInt.
		Assert.False(file.Contains<NbtInt>("//Data/RandomSeed"));
	}
}
