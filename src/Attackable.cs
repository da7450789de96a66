/*
 * Holds an object's reactive health. The first time HP falls to zero, it drops any carried items,
 * sets isDestroy and removes the object unless it has a Bot component. HP below its starting value
 * refreshes the shared damage indicator.
 */
using UnityEngine;
using UniRx;
using System;

public class Attackable : MonoBehaviour
{
    public FloatReactiveProperty HP;
    public BoolReactiveProperty isDestroy;
    [HideInInspector]
    public float hpMax;
    [HideInInspector]
    public SceneObject so;

    void Awake()
    {
        hpMax = HP.Value;
        // Checking isDestroy keeps later non-positive HP updates from dropping items twice.
        HP.Where(value => value <= 0 && !isDestroy.Value ).Subscribe(_ =>
        {
            if (GetComponent<DropInfo>() != null)
                GetComponent<DropInfo>().PushAllItemInInventar();
            isDestroy.Value = true;
            if(GetComponent<Bot>() == null)  destroyObject();
        }).AddTo(this);
        if(GetComponent<SceneObject>() != null)
        {
            so = GetComponent<SceneObject>();
            HP.Where(value => value < hpMax).Subscribe(value => {
                MainController.Instance.ui.change_indicator(so.icon, so.name, value, hpMax);
                MainController.Instance.timeShowIndicator.Value = 3;
                MainController.Instance.ui.isShowIndicator = true;
            }).AddTo(this);
        }
    }
    void destroyObject()
    {
        Destroy(gameObject);
    }
}
