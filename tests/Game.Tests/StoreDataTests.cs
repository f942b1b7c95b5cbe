/*
 * Checks that the purchase-list parser turns each braced block into one dictionary, keeps numbers
 * as text and joins a repeated key's values with an ampersand.
 */
using Xunit;

public class StoreDataTests
{
	[Fact]
	public void PurchaseListParsesEachBracedEntryAndJoinsRepeatedKeys()
	{
		var list = JsonUtils.ParsePurchaesList("{\n\"id\": \"skin_1\",\n\"price\": 5,\n\"tag\": \"a\",\n\"tag\": \"b\"\n}\n{\n\"id\": \"compass\"\n}\n");
		Assert.Equal(2, list.Count);
		Assert.Equal("skin_1", list[0]["id"]);
		Assert.Equal("5", list[0]["price"]);
		Assert.Equal("a&b", list[0]["tag"]);
		Assert.Equal("compass", list[1]["id"]);
	}
}
