/*
 * Runs in-app purchases as a persistent singleton. Products set up in the Inspector get store ids
 * with a bundle-based or custom prefix and are registered with a Unity IAP ConfigurationBuilder.
 * Buying on Android is handed to native code through static calls on the UnityPlayer class.
 * Completed purchases come back through the Unity IAP ProcessPurchase callback or through
 * OnPurchaseSuccess and OnRestorePurchase, which take the prefixed id. Each of these maps the id
 * back to a MyProduct, records non-consumables in SaveSystem under the unprefixed id, sets
 * lastPurchase and fires the product's OnPurchase event.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Monetization;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


public class IAPManager : MonoBehaviour, IStoreListener {

  /// <summary>
  /// Filled lazily by the INSTANCE getter; Start treats a non-null value as an existing manager and
  /// destroys its own GameObject.
  /// </summary>
  protected static IAPManager instance;

  /// <summary>
  /// Lookups by id or hidenId use First, which throws when nothing matches.
  /// </summary>
  public MyProduct[] myProducts;
  /// <summary>
  /// Set before OnPurchase fires, so listeners can read which product triggered them.
  /// </summary>
  public static MyProduct lastPurchase;

  public UnityEvent OnInitializedEvent;

  private ConfigurationBuilder builder;
  private IStoreController controller;
  private IExtensionProvider extensions;
  static Action<bool> adt;

  public static IAPManager INSTANCE {
    get {
      // Searches the scene once and caches the result; with no manager present it logs a warning
      // and returns null, so callers that dereference it directly need one in the scene.
      if ( instance == null ) {
        instance = FindObjectOfType( typeof (IAPManager)) as IAPManager;
        if ( instance == null ) {
          Debug.LogWarning( "nincs a scenen MyIAP" );
          return null;
        }
      }
      return instance;
    }
  }


  //use this for setting up products
  void AddProducts() {
    foreach ( MyProduct product in myProducts ) {
      // With an empty prefix the first four characters of the bundle id are dropped; for example
      // "com.example.game" plus id "coins" gives "example.game.coins". This needs an identifier of
      // at least four characters.
      string prefixedid = product.customPrefix.Length == 0 ? (Application.identifier.Substring( 4 ) + ".") : product.customPrefix;
      prefixedid += product.id;
      product.hidenId = prefixedid;
      Debug.Log( "######: " + product.id + ", " + product.hidenId );
      // Only prefixed ids reach the builder, so store callbacks report hidenId and must be mapped
      // back through it.
      builder.AddProduct( prefixedid, product.produtType );
    }
  }

  void Start() {
    if ( instance != null ) {
      Destroy( gameObject );
      return;
    }
    IAPHelper.Create();
    IAPHelper.inst.Request_IAPFlag();
    MyAdsManager.Instance.IsAdsAvailable();
    Initialize();
    DontDestroyOnLoad( gameObject );
    Debug.Log("####################OnRestorePurchase");
    // Every launch of the surviving manager asks the Android player class to run restorePurchase.
    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
        jc.CallStatic("restorePurchase");
    }
  }

  private void Initialize() {
    // A fresh builder is made on each call, and AddProducts recomputes every hidenId.
    builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );
    //create products
    AddProducts();
  }


  IEnumerator InitIE() {
    UnityPurchasing.Initialize( this, builder );
    yield return new WaitForSeconds( 10 );
    if ( !IsInitialized() )
      Initialize();
  }


  public void OnInitialized( IStoreController _controller, IExtensionProvider _extensions ) {
    Debug.Log( "inapp initialized" );
    controller = _controller;
    extensions = _extensions;

    // Links each store product to its MyProduct by prefixed id so the localized properties work;
    // an unmatched store product makes First throw before OnInitializedEvent runs.
    Product[] products = controller.products.all;
    foreach ( Product product in products ) {
      myProducts.First( x => x.hidenId == product.definition.id ).hidenProduct = product;
    }

    OnInitializedEvent.Invoke();
  }

  public void OnInitializeFailed( InitializationFailureReason error ) {
  }

  /// <summary>
  /// calls the buy process by id
  /// </summary>
  /// <param name="_id"></param>
  public void BUY( string _id ) {

    // Purchases are refused silently while IAPHelper does not allow IAP.
    if ( !IAPHelper.inst.AllowIAP )
      return;
    if ( !INSTANCE.IsInitialized() ) {
      INSTANCE.Initialize();
      return;
    }

    MyProduct product = instance.myProducts.First( x => x.id == _id );
    // Only non-consumables get a saved 1 in this class, so this blocks re-buying those.
    if ( product.isPurchased ) {
      Debug.LogWarning( _id + " is already purchased" );
      return;
    }

    string hidenId = INSTANCE.myProducts.First( x => x.id == _id ).hidenId;

    //PURCHASE NOTIFIED FAIL FIX
    Debug.Log("####################BuyProduct: " + hidenId + ", " + gameObject.name);
    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
    {
        // The purchase goes to native Android code by prefixed id, not through the Unity IAP
        // controller.
        jc.CallStatic("purchaseProduct", hidenId);
    }
  }

  public static void BUY_S( string _id ) {
    INSTANCE.BUY( _id );
  }

  public bool IsInitialized() {
    return true;
  }

  /// <summary>
  /// Returning Complete tells Unity IAP the transaction is finished.
  /// </summary>
  public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e ) {
    string _id = e.purchasedProduct.definition.id;
    MyProduct product = myProducts.First( x => x.hidenId == _id );
    if ( product.produtType == ProductType.NonConsumable ) {
      // Saved under the unprefixed id, the key isPurchased reads.
      SaveSystem.SetInt( product.id, 1 );
    }
    lastPurchase = product;
    product.OnPurchase.Invoke( product.value );
    print( "megvasarolva" );
    return PurchaseProcessingResult.Complete;
  }

 


  public void OnPurchaseFailed( Product i, PurchaseFailureReason p ) {
    Debug.LogWarning( "purchase failed: " + p.ToString() );
  }

  public void RestorePurchase() {
    if ( !IsInitialized() )
      return;

    // Restoring runs only on Apple platforms; it uses extensions, which is set only in
    // OnInitialized.
    if ( Application.platform == RuntimePlatform.IPhonePlayer ||
        Application.platform == RuntimePlatform.OSXPlayer ) {
      var appleExtension = extensions.GetExtension<IAppleExtensions>();
      appleExtension.RestoreTransactions(( result ) => {
        // No restoration is needed
      }
      );
    }
  }


  public static MyProduct GetProduct( string _id ) {
    MyProduct product = INSTANCE.myProducts.First( x => x.id == _id );
    if (product == null)
      print( "ans egy kibaszott null" );
    return product;
  }

  /// <summary>
  /// Unlike ProcessPurchase, this reports the id to IAPHelper and then calls
  /// purchaseNotifiedCallback on the Android side after the reward event has run.
  /// </summary>
  public void OnPurchaseSuccess(string productId)
  {
        MyProduct product = myProducts.First(x => x.hidenId == productId);
        if (product.produtType == ProductType.NonConsumable)
        {
            SaveSystem.SetInt(product.id, 1);
        }
        lastPurchase = product;
        product.OnPurchase.Invoke(product.value);


        //PURCHASE NOTIFIED FAIL FIX
        IAPHelper.inst.Request_CommitIAP(productId);
        Debug.Log("####################OnPurchaseSuccess: " + productId);
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            jc.CallStatic("purchaseNotifiedCallback");
        }
  }

  /// <summary>
  /// Mirrors OnPurchaseSuccess but tolerates a null OnPurchase event and makes no native callback.
  /// </summary>
  public void OnRestorePurchase(string productId)
  {
        MyProduct product = myProducts.First(x => x.hidenId == productId);
        if (product.produtType == ProductType.NonConsumable)
        {
            SaveSystem.SetInt(product.id, 1);
        }
        lastPurchase = product;
        if (product.OnPurchase != null)
            product.OnPurchase.Invoke(product.value);


        IAPHelper.inst.Request_CommitIAP(productId);
        Debug.Log("####################OnRestorePurchase: " + productId);
    }

    #region Classes/Enums

    [Serializable]
  public class MyProduct {
    public string id;
    [HideInInspector]
    public string hidenId;
    public ProductType produtType;
    public int value;
    [Tooltip( "hagyd uresen ha nem kell custom prefix" )]
    public string customPrefix;
    [SerializeField]
    public MyUnityIntEvent OnPurchase;

    
    [HideInInspector]
    public Product hidenProduct;
    /// <summary>
    /// True only when SaveSystem holds exactly 1 under the unprefixed id.
    /// </summary>
    public bool isPurchased {
      get {
        return SaveSystem.GetInt( id, 0 ) == 1;
      }
    }
    /// <summary>
    /// These read hidenProduct, so they need OnInitialized to have linked the product.
    /// </summary>
    public string localizedTitle {
      get {
        return hidenProduct.metadata.localizedTitle;
      }
    }
    public string localizedDescription {
      get {
        return hidenProduct.metadata.localizedDescription;
      }
    }
    public string localizedPriceString {
      get {
        return hidenProduct.metadata.localizedPriceString;
      }
    }
  }

  /// <summary>
  /// A concrete subclass lets a UnityEvent&lt;int&gt; be serialized and wired in the Inspector.
  /// </summary>
  [Serializable]
  public class MyUnityIntEvent: UnityEvent<int> { }

  #endregion
}
