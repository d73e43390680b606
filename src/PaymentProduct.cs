/*
 * Holds one store product's display data; Title returns the stored title passed through
 * StringUtils.Slice with "(".
 */
using UnityEngine;
using JSON;

public class PaymentProduct {
    // Title
    private string title;
    private string price;
    private string productId;
    private int quantity;
    public string Title {
        get { return Utils.StringUtils.Slice(title, "("); }
        set { title = value; }
    }
    public string Price { get; set; }
    public int PriceInt { get; set; }
    public string ProductId { get; set; }
    public string CurrencyCode { get; set; }
    public int Quantity { get; set; }
}
