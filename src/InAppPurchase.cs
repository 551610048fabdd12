/*
 * Exposes a static C# surface over native in-app purchase functions that are statically linked
 * into the iOS player through the "__Internal" DllImport target. Each public method forwards to
 * its native counterpart only when running as RuntimePlatform.IPhonePlayer. On every other
 * platform it does nothing or returns a fixed fallback, so callers can run in the editor without
 * the native symbols. String results cross the boundary as native char pointers returned as int
 * and are read back as ANSI text. The product getters and GetTransactionResult take no argument,
 * so they read whatever product or transaction state the native side currently holds.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class InAppPurchase : MonoBehaviour
{
	#region External

	[DllImport ("__Internal")]
	private static extern bool		iapIsAvailable();
	
	[DllImport ("__Internal")]
	private static extern void		iapInit();
	
	[DllImport ("__Internal")]
	private static extern void		iapSetGameObjectName(string name);
	
	[DllImport ("__Internal")]
	private static extern void		iapDestroy();
	
	[DllImport ("__Internal")]
	private static extern void		iapRequestProductInformation(string productIdentifier);
	
	/// <summary>
	/// Returns a pointer to a native string as an int; the managed getters below cast it to IntPtr
	/// before reading it.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern int		iapGetProductTitle();
	
	[DllImport ("__Internal")]
	private static extern int		iapGetProductDescription();
	
	[DllImport ("__Internal")]
	private static extern float		iapGetProductPrice();
	
	[DllImport ("__Internal")]
	private static extern int		iapGetProductPriceFormated();
	
	[DllImport ("__Internal")]
	private static extern void		iapBuy(string productIdentifier);
	
	[DllImport ("__Internal")]
	private static extern int		iapGetTransactionResult();
	
	[DllImport ("__Internal")]
	private static extern void		iapRestoreCompletedTransactions();
	
	#endregion
	
	#region Result type
	
	/*
	 * Match iOS IAPResult enum
	 */
	public enum IAPResult
	{
		/// <summary>
		/// GetTransactionResult casts the native int straight to this enum, so these numbers must
		/// stay equal to the native ones; an unlisted int still casts without error and simply
		/// matches no named member.
		/// </summary>
		IAP_WIP = 0,
		IAP_OK = 1,
		IAP_ERROR = -1,
		IAP_CANCELLED = -2,
		IAP_PAYMENT_NOT_ALLOWED = -3,
		IAP_CLIENT_INVALID = -4,
		IAP_PAYMENT_INVALID = -5
	}
	
	#endregion
	
	#region Methods
	
	/// <summary>
	/// Off iOS this is false without calling native code, so a false here covers both an
	/// unsupported platform and a native refusal.
	/// </summary>
	public static bool IsAvailable()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return iapIsAvailable();
		}
		return false;
	}

	public static void Init()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			iapInit();
		}
	}
	
	public static void SetGameObjectName(string name)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			iapSetGameObjectName(name);
		}
	}

	public static void Destroy()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			iapDestroy();
		}
	}
	
	public static void RequestProductInformation(string productIdentifier)
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			iapRequestProductInformation(productIdentifier);
		}
	}
	
	public static string GetProductTitle()
	{	
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			// PtrToStringAnsi copies the bytes up to the first zero byte into a managed string;
			// off iOS the empty string is returned instead.
			return Marshal.PtrToStringAnsi( (System.IntPtr)iapGetProductTitle() );
		}
		return string.Empty;
	}
	
	public static string GetProductDescription()
	{	
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return Marshal.PtrToStringAnsi( (System.IntPtr)iapGetProductDescription() );
		}
		return string.Empty;
	}
	
	public static float GetProductPrice()
	{	
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return iapGetProductPrice();
		}
		// A negative price is returned off iOS, so a value below zero means no native price was
		// read.
		return -1.0f;
	}
	
	public static string GetProductPriceFormated()
	{	
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return Marshal.PtrToStringAnsi( (System.IntPtr)iapGetProductPriceFormated() );
		}
		return string.Empty;
	}
		
	public static void Buy(string productIdentifier)
	{
		// Logged before the platform check, so the message appears on every platform even though
		// only iOS starts a purchase.
		Debug.Log("InAppPurchaseBinding.Buy " + productIdentifier);
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			iapBuy(productIdentifier);
		}
	}
	
	public static IAPResult GetTransactionResult()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return (IAPResult)iapGetTransactionResult();
		}
		// Off iOS the result is IAP_ERROR rather than IAP_WIP, so a caller treating IAP_WIP as
		// still pending sees a final failure instead.
		return IAPResult.IAP_ERROR;
	}
	
	public static void RestoreCompletedTransactions()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			iapRestoreCompletedTransactions();
		}
	}
	#endregion
}
