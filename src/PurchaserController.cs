using AppStore;
using UnityEngine;

/// <summary>
/// Buys products from the app store and grants the paid ones through the IAPController.
/// </summary>
public class PurchaserController : MonoBehaviour
{
    private static PurchaserController _instance;
    public static PurchaserController Instance
    {
        get
        {
            if (!_instance)
                _instance = FindObjectOfType<PurchaserController>();
            return _instance;
        }
    }

    public void Buy(ProductID product)
    {
        Store.Purchase(product.ToString(), paid =>
        {
            if (paid)
            {
                PluginsController.Instance.LogProgress("BOUGHT_" + product + "_FROM_" + PluginsController.Instance.CartType);
                Give(product);
            }
            else
                IAPController.Instance.buying = false;
            // The next purchase comes from the shop unless an offer sets its cart again.
            PluginsController.Instance.CartType = CartType.Shop;
        });
    }

    void Give(ProductID product)
    {
        IAPController iap = IAPController.Instance;
        switch (product)
        {
            case ProductID.paint: iap.GivePaintGarage(); break;
            case ProductID.dyno: iap.GiveDynoGarage(); break;
            case ProductID.paintAndDyno: iap.GivePaintAndDynoGarage(); break;
            case ProductID.drive: iap.GiveDrive(); break;
            case ProductID.bonus: iap.GiveBonus(); break;
            case ProductID.moneyAndBonus: iap.GiveMoneyAndBonus(); break;
            case ProductID.ultimate: iap.GiveEverything(); break;
            case ProductID.ultimateNEW: iap.GiveEverythingNEW(); break;
            default:
                // Money, ticket and time travel packs follow each other in ProductID, smallest first.
                if (product >= ProductID.timeTravel6h)
                    iap.GiveTimeTravel((TimeTravel)(product - ProductID.timeTravel6h));
                else if (product >= ProductID.smallTickets)
                    iap.GiveTickets((Tickets)(product - ProductID.smallTickets));
                else
                    iap.GiveMoney((Money)(product - ProductID.smallMoney));
                break;
        }
    }
}
