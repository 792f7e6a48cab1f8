/*
 * Compares ShopItemType values directly and hashes them by their integer value; the private
 * constructor makes Instance the single shared comparer.
 */
using System.Collections.Generic;

internal class ShopItemTypeComparer : IEqualityComparer<ShopItemType>
{
	public static readonly ShopItemTypeComparer Instance = new ShopItemTypeComparer();

	private ShopItemTypeComparer()
	{
	}
	
	public bool Equals(ShopItemType x, ShopItemType y)
	{
		return x == y;
	}
	
	public int GetHashCode(ShopItemType obj)
	{
		return (int) obj;
	}
}
