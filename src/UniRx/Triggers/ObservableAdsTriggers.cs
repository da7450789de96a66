/*
 * UniRx trigger components that turn four ad events into observables. Each trigger creates its
 * Subject lazily on first request, pushes a Unit through it when its event method runs, and
 * completes it when the component is destroyed. The extension methods find or attach the matching
 * trigger on a component's GameObject, so callers can subscribe without adding components by hand.
 */
namespace UniRx.Triggers
{
  using UniRx;
  using UnityEngine;

  [DisallowMultipleComponent]
  public class ObservableAds : ObservableTriggerBase
  {
    /// <summary>
    /// Null until an observable is requested; events raised before that are dropped.
    /// </summary>
    Subject<Unit> ad;
    void OnShowAds()
    {
      if (ad != null)
      {
        ad.OnNext(Unit.Default);
      }
    }

    public IObservable<Unit> OnShowAdsAsObservable()
    {
      // Repeated calls return the same subject, so all subscribers share one stream.
      return ad ?? (ad = new Subject<Unit>());
    }

    /// <summary>
    /// Called by the trigger base on destruction, ending every subscription to this trigger.
    /// </summary>
    protected override void RaiseOnCompletedOnDestroy()
    {
      if (ad != null)
      {
        ad.OnCompleted();
      }
    }
  }

  [DisallowMultipleComponent]
  public class ObservableRewAds : ObservableTriggerBase
  {
    /// <summary>
    /// Same lazy-subject pattern as ObservableAds, for OnShowRewAds.
    /// </summary>
    Subject<Unit> ad;
    void OnShowRewAds()
    {
      if (ad != null)
      {
        ad.OnNext(Unit.Default);
      }
    }

    public IObservable<Unit> OnShowRewAdsAsObservable()
    {
      return ad ?? (ad = new Subject<Unit>());
    }

    protected override void RaiseOnCompletedOnDestroy()
    {
      if (ad != null)
      {
        ad.OnCompleted();
      }
    }
  }

  [DisallowMultipleComponent]
  public class ObservableInterstitial : ObservableTriggerBase
  {
    Subject<Unit> ad;
    void OnShowInterstitial()
    {
      if (ad != null)
      {
        ad.OnNext(Unit.Default);
      }
    }

    public IObservable<Unit> OnShowInterstitialAsObservable()
    {
      return ad ?? (ad = new Subject<Unit>());
    }

    protected override void RaiseOnCompletedOnDestroy()
    {
      if (ad != null)
      {
        ad.OnCompleted();
      }
    }
  }

  [DisallowMultipleComponent]
  public class ObservablePeriodicAds : ObservableTriggerBase
  {
    Subject<Unit> ad;
    void OnShowPeriodicAds()
    {
      if (ad != null)
      {
        ad.OnNext(Unit.Default);
      }
    }

    public IObservable<Unit> OnShowPeriodicAdsAsObservable()
    {
      return ad ?? (ad = new Subject<Unit>());
    }

    protected override void RaiseOnCompletedOnDestroy()
    {
      if (ad != null)
      {
        ad.OnCompleted();
      }
    }

  }

  public static class ObservableAdsExtensions
  {
    public static IObservable<Unit> OnShowAdsAsObservable(this Component cmp)
    {
      // A null component yields an empty sequence that completes at once instead of throwing.
      if (cmp == null) return Observable.Empty<Unit>();
      return GetOrAddComponent<ObservableAds>(cmp.gameObject).OnShowAdsAsObservable();
    }


    public static IObservable<Unit> OnShowRewAdsAsObservable(this Component cmp)
    {
      if (cmp == null) return Observable.Empty<Unit>();
      return GetOrAddComponent<ObservableRewAds>(cmp.gameObject).OnShowRewAdsAsObservable();
    }

    public static IObservable<Unit> OnShowInterstitialAsObservable(this Component cmp)
    {
      if (cmp == null) return Observable.Empty<Unit>();
      return GetOrAddComponent<ObservableInterstitial>(cmp.gameObject).OnShowInterstitialAsObservable();
    }

    public static IObservable<Unit> OnShowPeriodicAdsAsObservable(this Component cmp)
    {
      if (cmp == null) return Observable.Empty<Unit>();
      return GetOrAddComponent<ObservablePeriodicAds>(cmp.gameObject).OnShowPeriodicAdsAsObservable();
    }

    // private method.
    static T GetOrAddComponent<T>(GameObject gameObject)
      where T : Component
    {
      // Reuses an existing trigger before adding one, and DisallowMultipleComponent keeps at most
      // one of each per object.
      var component = gameObject.GetComponent<T>();
      if (component == null)
      {
        component = gameObject.AddComponent<T>();
      }
      return component;
    }
  }
}
