// Stand-in for the iOS store plugin (StoreKit billing): IOSInAppPurchaseManager.
//
// The store is not available in this build and answers UNPAID. Answers come through the listeners
// registered with addEventListener, never from inside the call that asked, so the caller has
// finished its own bookkeeping first:
//   - on the first frame after the manager is made: STORE_KIT_INITIALIZED, with no products;
//   - buyProduct(id): after ResponseDelay seconds of game time, TRANSACTION_FAILED with an
//     IOSStoreKitResponse for that id whose error says the store is not available;
//   - restorePurchases(): after ResponseDelay seconds, RESTORE_TRANSACTION_FAILED (nothing to
//     restore), carrying an IOSStoreKitResponse with that error.
// PRODUCT_BOUGHT is never sent: nothing is ever bought.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IOSInAppPurchaseManager : MonoBehaviour
{
    /// <summary>The store has started and listed its products. Listener: void().</summary>
    public const string STORE_KIT_INITIALIZED = "store_kit_initialized";
    /// <summary>A purchase went through (never sent here). Listener: void(CEvent), data an IOSStoreKitResponse.</summary>
    public const string PRODUCT_BOUGHT = "product_bought";
    /// <summary>A purchase failed. Listener: void(CEvent), data an IOSStoreKitResponse with error set.</summary>
    public const string TRANSACTION_FAILED = "transaction_failed";
    /// <summary>A restore found nothing or failed. Listener: void() (or void(CEvent)).</summary>
    public const string RESTORE_TRANSACTION_FAILED = "restore_transaction_failed";

    /// <summary>The error of every failed purchase.</summary>
    public const string STORE_NOT_AVAILABLE = "The store is not available.";
    /// <summary>The error of every restore.</summary>
    public const string NOTHING_TO_RESTORE = "There are no purchases to restore.";

    /// <summary>Game time between a request and the store's answer.</summary>
    public const float ResponseDelay = 0.5f;

    static IOSInAppPurchaseManager inst;

    /// <summary>The store: made on first use, on a hidden object that survives scene loads.</summary>
    public static IOSInAppPurchaseManager instance
    {
        get
        {
            if (inst == null)
            {
                GameObject go = new GameObject("IOSInAppPurchaseManager");
                DontDestroyOnLoad(go);
                inst = go.AddComponent<IOSInAppPurchaseManager>();
                inst.Send(STORE_KIT_INITIALIZED, null, 0f);
            }
            return inst;
        }
    }

    /// <summary>The products the store offers: none, the store being unavailable.</summary>
    public List<ProductTemplate> products = new List<ProductTemplate>();

    class Pending
    {
        public CEvent evt;
        public int frame;
        public float remaining;
    }

    readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();
    readonly List<Pending> pending = new List<Pending>();

    public void addEventListener(string _event, Action _handler)
    {
        Add(_event, _handler);
    }

    public void addEventListener(string _event, Action<CEvent> _handler)
    {
        Add(_event, _handler);
    }

    public void removeEventListener(string _event, Action _handler)
    {
        Remove(_event, _handler);
    }

    public void removeEventListener(string _event, Action<CEvent> _handler)
    {
        Remove(_event, _handler);
    }

    public void buyProduct(string _productId)
    {
        Debug.Log("[IOSStore] buyProduct " + _productId + ": store not available, answering " + TRANSACTION_FAILED);
        IOSStoreKitResponse response = new IOSStoreKitResponse();
        response.productIdentifier = _productId ?? string.Empty;
        response.error = STORE_NOT_AVAILABLE;
        Send(TRANSACTION_FAILED, response, ResponseDelay);
    }

    public void restorePurchases()
    {
        Debug.Log("[IOSStore] restorePurchases: nothing to restore, answering " + RESTORE_TRANSACTION_FAILED);
        IOSStoreKitResponse response = new IOSStoreKitResponse();
        response.error = NOTHING_TO_RESTORE;
        Send(RESTORE_TRANSACTION_FAILED, response, ResponseDelay);
    }

    /// <summary>The listed product with that id, or null (always null here: nothing is listed).</summary>
    public ProductTemplate GetProductById(string _id)
    {
        return products.Find(p => p.id == _id);
    }

    void Add(string _event, Delegate _handler)
    {
        if (_handler == null) return;
        List<Delegate> list;
        if (!listeners.TryGetValue(_event, out list))
        {
            list = new List<Delegate>();
            listeners[_event] = list;
        }
        list.Add(_handler);
    }

    void Remove(string _event, Delegate _handler)
    {
        List<Delegate> list;
        if (_handler != null && listeners.TryGetValue(_event, out list))
        {
            list.Remove(_handler);
        }
    }

    void Send(string _event, object _data, float _delay)
    {
        Pending p = new Pending();
        p.evt = new CEvent(_event, _data);
        p.frame = Time.frameCount;
        p.remaining = _delay;
        pending.Add(p);
    }

    void Update()
    {
        if (pending.Count == 0) return;
        List<Pending> due = new List<Pending>();
        foreach (Pending p in pending)
        {
            if (p.frame == Time.frameCount) continue;   // never in the frame that asked
            p.remaining -= Time.deltaTime;
            if (p.remaining <= 0f) due.Add(p);
        }
        foreach (Pending p in due)
        {
            pending.Remove(p);
            Dispatch(p.evt);
        }
    }

    void Dispatch(CEvent _evt)
    {
        List<Delegate> list;
        if (!listeners.TryGetValue(_evt.name, out list) || list.Count == 0)
        {
            Debug.Log("[IOSStore] " + _evt.name + " (no listener)");
            return;
        }
        Debug.Log("[IOSStore] " + _evt.name);
        foreach (Delegate d in list.ToArray())
        {
            if (!list.Contains(d)) continue;   // removed by a listener called before it
            // A listener whose component was destroyed is dropped, not called.
            UnityEngine.Object owner = d.Target as UnityEngine.Object;
            if (d.Target is UnityEngine.Object && owner == null)
            {
                list.Remove(d);
                continue;
            }
            Action plain = d as Action;
            if (plain != null)
            {
                plain();
            }
            else
            {
                ((Action<CEvent>)d)(_evt);
            }
        }
    }
}
