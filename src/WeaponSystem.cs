using UnityEngine;

/// <summary>
/// Swappable weapon model. Its vehicle fills the hidden fields through Data after every spawn.
/// </summary>
public class WeaponSystem : MonoBehaviour
{
    public ParticleSystem[] fxAttack; // отдача, дым,  прочие декорации
    public ParticleSystem impact;
    /// <summary>
    /// Only second-branch models are expected to set this.
    /// </summary>
    public AddCannon scr; // скрипт для спавна дополнительного модели орудия
    public LineRenderer line1;
    public Animator anim; // анимация в основном пушка (открытие люка)
    public Transform aim;

    [HideInInspector]
    public Transform house;
    [HideInInspector]
    public bool up; // подь
    public EnemyScript enemy; // настройка цели
    [HideInInspector]
    public bool dangerAim; // атакровать того кто напал в приоитет
    [HideInInspector]
    public TypeDamage typeDamage; // тип урона
    [HideInInspector]
    public LayerMask mask;
    public float damage;
    public float range;
    [HideInInspector]
    public float maxHp;
    [HideInInspector]
    public float curHp;
    [HideInInspector]
    public float maxShield;
    [HideInInspector]
    public float fireRate; // скорострельность
    public int typeVeh;
    [HideInInspector]
    public TowersHp hpScr; // для определения hp машин

    [HideInInspector]
    public CannonType cannon; // скрипт для управления прочими машинами(коптер)
}
