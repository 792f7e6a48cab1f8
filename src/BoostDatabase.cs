/// <summary>
/// Looks up boost definitions by shop item type and returns the first match, or null.
/// </summary>
public class BoostDatabase : EntityDatabase<BoostDefinition>
{
    public BoostDefinition GetDefinitionFromShopItemType(ShopItemType shopItemType)
    {
        for (int i = 0; i < this.entities.Count; i++) {
            if (this.entities [i].shopItemType == shopItemType) {
                return this.entities [i];
            }
        }

        return null;
    }
}
