/*
 * Static shop prices at Shop.Prices: chest opening cost and hourly rate, the cost and minutes cut
 * when speeding a chest, and gold given for a duplicate item.
 */
using Newtonsoft.Json;

public class PricesModel : DataNode
{
    public int OpenChestPrice = 50;

    public int OpenChestPricePerHour = 5;

    public int FasterChestPrice = 50;

    public int FasterMinutesReduce = 25;

    public int GoldRewardFromDuplicateItem = 50;

    public static readonly string Path = "Shop.Prices";

    public PricesModel()
	{
	}

    public override NodeStorageType StorageType
    {
        get
        {
            return NodeStorageType.AlwaysStatic;
        }
    }
}
