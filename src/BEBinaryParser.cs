/*
 * Counts bytes and chars consumed against a declared PackageLength, so that a read running past
 * the end of one package yields zeros, a partial array or null instead of reading the stream.
 * Check tells whether exactly PackageLength units were consumed.
 */
using System.IO;
using System.Text;

public class BEBinaryParser : BEBinaryReader
{
	public BEBinaryParser(Stream stream)
		: base(stream)
	{
	}

	public BEBinaryParser(Stream input, Encoding encoding)
		: base(input, encoding)
	{
	}

	public int PackageLength { get; set; }
	public int CurrentIndex { get; set; }


	public override byte ReadByte()
	{
		// CurrentIndex grows before the bound test. With PackageLength 4, the fifth call makes it
		// 5 and returns 0 without touching the stream.
		CurrentIndex += 1;
		return (PackageLength - CurrentIndex >= 0) ? base.ReadByte() : (byte)0;
	}

	public override int Read(char[] buffer, int index, int count)
	{
		CurrentIndex += count;
		return (PackageLength - CurrentIndex >= 0) ? base.Read(buffer, index, count) : 0;
	}

	public override int Read(byte[] buffer, int index, int count)
	{
		CurrentIndex += count;
		return (PackageLength - CurrentIndex >= 0) ? base.Read(buffer, index, count) : 0;
	}

	public override byte[] ReadBytes(int count)
	{
		CurrentIndex += count;
		if (PackageLength - CurrentIndex >= 0)
			return base.ReadBytes(count);

		// Past the end, PackageLength - CurrentIndex + count is what remained before this call.
		// With PackageLength 10, CurrentIndex 8 and count 5 that is 2, so 2 bytes come back, while
		// CurrentIndex stays at 13 and Check then fails.
		if (PackageLength - CurrentIndex + count > 0)
			return base.ReadBytes(PackageLength - CurrentIndex + count);

		return null;
	}

	public bool Check()
	{
		return PackageLength == CurrentIndex;
	}
}
