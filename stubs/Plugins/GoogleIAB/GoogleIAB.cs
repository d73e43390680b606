// Stand-in for Prime31's Google In-App Billing plugin (GoogleIAB): answers unpaid.
// No purchase succeeds and no inventory arrives.
public static class GoogleIAB
{
	public static void init(string publicKey) { }
	public static void setAutoVerifySignatures(bool shouldVerify) { }
	public static void queryInventory(string[] skus) { }
	public static void purchaseProduct(string sku) { }
	public static void unbindService() { }
}
