// Stand-in for Stan's Assets Ultimate Mobile billing: UM_InAppPurchaseManager and its client, UltimateMobileSettings,
// UM_InAppProduct, the connection and purchase results, and the Google purchase info. Connect answers at once with
// success. Purchase answers at once, unpaid (isSuccess false, no purchase info), unless a test has called
// UM_InAppPurchaseManager.AnswerNextPurchasePaid(): then that one purchase is answered paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class UM_InAppPurchaseManager
{
	static readonly UM_InAppClient _client = new UM_InAppClient();

	public static UM_InAppClient Client
	{
		get { return _client; }
	}

	/// <summary>Pushes the settings' products to the platform stores: there is no store here, nothing to do.</summary>
	public static void UpdatePlatfromsInAppSettings()
	{
	}

	/// <summary>For tests only (nothing in the game calls it): the next Purchase is answered paid, once, with a
	/// Google purchase info carrying its SKU, the app's package name, a new token and State Purchased.</summary>
	public static void AnswerNextPurchasePaid()
	{
		_client.NextPurchasePaid = true;
	}
}

public sealed class UM_InAppClient
{
	/// <summary>The SKUs asked for, in order.</summary>
	public readonly List<string> PurchaseRequests = new List<string>();

	internal bool NextPurchasePaid;

	internal UM_InAppClient()
	{
	}

	public event Action<UM_BillingConnectionResult> OnServiceConnected;

	public event Action<UM_PurchaseResult> OnPurchaseFinished;

	/// <summary>Connects at once: OnServiceConnected is raised with isSuccess true before Connect returns.</summary>
	public void Connect()
	{
		var handler = OnServiceConnected;
		if (handler != null)
		{
			handler(new UM_BillingConnectionResult(true, "Billing service connected"));
		}
	}

	/// <summary>Answers at once through OnPurchaseFinished: unpaid, or paid once after AnswerNextPurchasePaid.</summary>
	public void Purchase(string productId)
	{
		PurchaseRequests.Add(productId);
		UM_PurchaseResult result;
		if (NextPurchasePaid)
		{
			NextPurchasePaid = false;
			var info = new GooglePurchaseTemplate(productId, Application.identifier, "stand-in-token-" + Guid.NewGuid().ToString("N"), GP_PurchaseState.Purchased);
			result = new UM_PurchaseResult(true, info);
		}
		else
		{
			result = new UM_PurchaseResult(false, null);
		}
		var handler = OnPurchaseFinished;
		if (handler != null)
		{
			handler(result);
		}
	}
}

public class UM_BillingConnectionResult
{
	public UM_BillingConnectionResult(bool isSuccess, string message)
	{
		this.isSuccess = isSuccess;
		this.message = message;
	}

	public bool isSuccess { get; private set; }

	public string message { get; private set; }
}

public class UM_PurchaseResult
{
	public UM_PurchaseResult(bool isSuccess, GooglePurchaseTemplate googlePurchaseInfo)
	{
		this.isSuccess = isSuccess;
		Google_PurchaseInfo = googlePurchaseInfo;
	}

	public bool isSuccess { get; private set; }

	/// <summary>The Google Play purchase; null when unpaid.</summary>
	public GooglePurchaseTemplate Google_PurchaseInfo { get; private set; }
}

public class GooglePurchaseTemplate
{
	public GooglePurchaseTemplate(string sku, string packageName, string token, GP_PurchaseState state)
	{
		SKU = sku;
		PackageName = packageName;
		Token = token;
		State = state;
	}

	public string SKU { get; private set; }

	public string PackageName { get; private set; }

	public string Token { get; private set; }

	public GP_PurchaseState State { get; private set; }
}

public enum GP_PurchaseState
{
	Purchased
}

public class UltimateMobileSettings
{
	static readonly UltimateMobileSettings _instance = new UltimateMobileSettings();

	readonly List<UM_InAppProduct> _inAppProducts = new List<UM_InAppProduct>();

	UltimateMobileSettings()
	{
	}

	public static UltimateMobileSettings Instance
	{
		get { return _instance; }
	}

	public List<UM_InAppProduct> InAppProducts
	{
		get { return _inAppProducts; }
	}

	public void AddProduct(UM_InAppProduct product)
	{
		_inAppProducts.Add(product);
	}
}

public class UM_InAppProduct
{
	public string id;
	public string AndroidId;
	public string DisplayName;
	public string Description;
	public UM_InAppType Type;
}

public enum UM_InAppType
{
	Consumable
}
