/*
 * Wraps an integer currency amount that serializes opt-in and raises OnCurrencyChanged only when
 * the Currency setter stores a different value.
 */
using Newtonsoft.Json;
using System;

[JsonObject(MemberSerialization.OptIn)]
public class InGameCurrency : ICloneable
{
    [JsonProperty]
    protected int currency;

    public InGameCurrency() { }

    public InGameCurrency(int currencyAmount)
    {
        currency = currencyAmount;
    }

    public event System.Action OnCurrencyChanged;

    public int Currency
    {
        get
        {
            return currency;
        }
        set
        {
            if (currency != value)
            {
                currency = value;
                if (OnCurrencyChanged != null)
                    OnCurrencyChanged();
            }
        }
    }

    /// <summary>
    /// Equality and hash code depend only on the amount, so two instances with the same amount
    /// compare equal whatever their subscribers.
    /// </summary>
    public override bool Equals(object obj)
    {
        InGameCurrency other = obj as InGameCurrency;

        if (other == null)
            return false;

        return currency == other.currency;
    }

    public override int GetHashCode()
    {
        return currency.GetHashCode();
    }

	public object Clone()
	{
		// The clone gets the amount but none of the OnCurrencyChanged subscribers.
		return new InGameCurrency(currency);
	}
}
