/*
 * Each frame, places one pooled dot per active asteroid on a circle of radius 1.34 around _circle,
 * in the asteroid's direction. Smaller asteroids get smaller dots. Dots whose asteroid has gone
 * back to the pool are returned. _dots, which maps each asteroid to its dot, is the only record of
 * which dots are in use.
 */
using System.Collections.Generic;
using UnityEngine;

public class AsteroidLocationIndicator : MonoBehaviour
{
    const float _radius = 1.34f;
    [SerializeField]
    private GameObject _dotPrefab;
    [SerializeField]
    private GameObject _circle;
    private Dictionary<Asteroid, GameObject> _dots = new Dictionary<Asteroid, GameObject>();

    void Update()
    {
        //lock rotation, but do not fix position in case we want a VFX
        _circle.transform.rotation = Quaternion.identity;

        LinkedList<GameObject> asteroids = MainGameController.Instance.ActiveAsteroids;
        // draw new dots if needed
        foreach(GameObject ast in asteroids)
        {
            Asteroid a = ast.GetComponent<Asteroid>();
            GameObject dot;
            if(_dots.ContainsKey(a))
            {
                dot = _dots[a];
            }
            else
            {
                dot = Pool.Get(_dotPrefab, "AsteroidLocationIndicatorDot");
                dot.transform.parent = _circle.transform;
                _dots[a] = dot;
            }
            // update dot position
            Vector3 dotLocation = _circle.transform.position +
                (ast.transform.position - _circle.transform.position).normalized * _radius;
            dot.transform.position = dotLocation;
            // update scales and stuff
            float scale = 1 - a._level * 0.2f;
            dot.transform.localScale = new Vector3(scale, scale, scale);
        }

        // clean up dead asteroids
        Asteroid[] all = new Asteroid[_dots.Count];
        _dots.Keys.CopyTo(all, 0);
        foreach(Asteroid ast in all)
        {
            if(ast.Pooled)
            {
                _dots[ast].GetComponent<Poolable>().ReturnToPool();
                _dots.Remove(ast);
            }
        }
    }
}
