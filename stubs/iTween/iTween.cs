// Stand-in for the iTween tweening library (global class iTween): MoveTo, MoveBy and ScaleTo move a
// GameObject's position or scale to the target over the given seconds. Each call adds an iTween
// component that takes its start value at Start, steps each Update by Time.deltaTime, sets the
// final value when the time is up and removes itself.
using System;
using System.Collections;
using UnityEngine;

/// <summary>A running tween of one GameObject's position or scale.</summary>
public class iTween : MonoBehaviour
{
    #region Data Members
    private enum Kind
    {
        MoveTo,
        MoveBy,
        ScaleTo
    }

    private Kind _kind;
    private Vector3 _value;
    private float _time;
    private float _elapsed;
    private Vector3 _from;
    private Vector3 _to;
    #endregion

    #region Public Methods

    /// <summary>Moves to args["position"] (world space) in args["time"] seconds.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Vector3 position = target != null ? target.transform.position : Vector3.zero;
        float time = 1f;

        if (args != null && args.ContainsKey("position"))
        {
            position = (Vector3)args["position"];
        }

        if (args != null && args.ContainsKey("time"))
        {
            time = Convert.ToSingle(args["time"]);
        }

        Launch(target, Kind.MoveTo, position, time);
    }

    /// <summary>Moves to a position (world space) in time seconds.</summary>
    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, Kind.MoveTo, position, time);
    }

    /// <summary>Moves by an amount in time seconds.</summary>
    public static void MoveBy(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Kind.MoveBy, amount, time);
    }

    /// <summary>Scales to a local scale in time seconds.</summary>
    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        Launch(target, Kind.ScaleTo, scale, time);
    }

    #endregion

    #region Unity Methods

    /// <summary>Takes the start value: Start comes before the first Update.</summary>
    void Start()
    {
        if (_kind == Kind.ScaleTo)
        {
            _from = transform.localScale;
            _to = _value;
        }
        else
        {
            _from = transform.position;
            _to = _kind == Kind.MoveBy ? _from + _value : _value;
        }
    }

    void Update()
    {
        _elapsed += Time.deltaTime;

        if (_time <= 0f || _elapsed >= _time)
        {
            Apply(_to);
            Destroy(this);
            return;
        }

        Apply(Vector3.Lerp(_from, _to, _elapsed / _time));
    }

    #endregion

    #region Private Methods

    private static void Launch(GameObject target, Kind kind, Vector3 value, float time)
    {
        if (target == null)
        {
            return;
        }

        iTween tween = target.AddComponent<iTween>();
        tween._kind = kind;
        tween._value = value;
        tween._time = time;
    }

    private void Apply(Vector3 value)
    {
        if (_kind == Kind.ScaleTo)
        {
            transform.localScale = value;
        }
        else
        {
            transform.position = value;
        }
    }

    #endregion
}
