/*
 * Initializes the in-app purchase manager on Start, then buys product STO10001 whenever Escape is
 * pressed or the BuyItem context-menu entry runs.
 */
using CyroNix;
using CyroNix.IAP;
using CyroNix.Utility;
using MongoDB.Bson;
using UnityEngine;

public class TestIAP : MonoBehaviour
{

  // Use this for initialization
  void Start()
  {
    IAPManager.InitializeIAP();
  }

  // Update is called once per frame
  void Update()
  {
    if (Input.GetKeyDown(KeyCode.Escape))
    {
      BuyItem();
    }
  }

  [ContextMenu("BuyItem")]
  public void BuyItem()
  {
    IAPManager.Buy(IAPProduct.STO10001, BuyItemCallback);
  }

  /// <summary>
  /// Receives the purchase result code and the product ID.
  /// </summary>
  void BuyItemCallback(ApplicationErrorCode errorCode, int productID)
  {

  }
}
