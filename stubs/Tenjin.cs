// Stand-in for the Tenjin attribution SDK (global namespace): calls are written to the log.
// Tenjin.getInstance returns a Tenjin, which is a BaseTenjin, as the game's callers expect both.
using System.Collections.Generic;
using UnityEngine;

public class BaseTenjin
{
    public string apiKey { get; }
    public bool optedIn { get; private set; }
    protected BaseTenjin(string apiKey) { this.apiKey = apiKey; }

    public void OptIn() { optedIn = true; Debug.Log("Tenjin: OptIn"); }
    public void OptOut() { optedIn = false; Debug.Log("Tenjin: OptOut"); }
    public void Connect() => Debug.Log("Tenjin: Connect");

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature)
        => Debug.Log("Tenjin: Transaction " + productId + " x" + quantity + " " + unitPrice + " " + currencyCode);
}

public sealed class Tenjin : BaseTenjin
{
    static readonly Dictionary<string, Tenjin> instances = new Dictionary<string, Tenjin>();
    Tenjin(string apiKey) : base(apiKey) { }

    public static Tenjin getInstance(string apiKey)
    {
        apiKey ??= "";
        if (!instances.TryGetValue(apiKey, out Tenjin t)) instances[apiKey] = t = new Tenjin(apiKey);
        return t;
    }
}
