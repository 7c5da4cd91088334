/*
 * Copies a target GameObject's world position, rotation and local scale onto this object on Awake,
 * Start and every Update.
 */
using System;
using UnityEngine;

public class GOTracker : MonoBehaviour
{
  private GameObject _target;

  public GOTracker()
  {
  }

  public GameObject target
  {
    get
    {
      return this._target;
    }
    // A null target deactivates this object, which stops its Update. A new target takes effect at
    // once.
    set
    {
      this._target = value;
      this.gameObject.SetActive(this._target != null);
      this.tracking();
    }
  }

  public bool isTracking
  {
    get
    {
      return this.target != null;
    }
  }

  private void Awake()
  {
    this.tracking();
  }

  private void Start()
  {
    this.tracking();
  }

  private void Update()
  {
    this.tracking();
  }

  /// <summary>
  /// Scale is copied as local scale, so it matches only when both objects have the same parent
  /// scale.
  /// </summary>
  private void tracking()
  {
    if (!(this._target != null))
      return;
    this.transform.position = this._target.transform.position;
    this.transform.localScale = this._target.transform.localScale;
    this.transform.rotation = this._target.transform.rotation;
  }
}
