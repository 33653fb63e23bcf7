/*
 * Moves enemies along the spline on the same object, keeping each rider's progress as a normalized
 * position. StartRide registers an enemy once, works out a shifted path from where it enters, and
 * calls its StartSplineRide. FixedUpdate then advances every rider, cancels its gravity and
 * forces, and moves its CharacterController onto the shifted spline point while turning it toward
 * a point further ahead. Riders that become null, drift past FailThreshold or reach the end are
 * removed after the loop, and each gets StopSplineRide with EndMessage.
 */
using UnityEngine;
using System.Collections.Generic;
using PlaygroundSplines;

public class SplineRider : MonoBehaviour
{
    /// <summary>
    /// World units per second, because FixedUpdate divides it by the estimated spline length
    /// simpleDistance.
    /// </summary>
    public float speed = 1;
    public bool PointTowardsEndOnly = false;
    /// <summary>
    /// Distance in world units between a rider and its target point above which the rider is
    /// dropped from the spline.
    /// </summary>
    public float FailThreshold = 3;
    public string StartMessage = string.Empty;
    public string EndMessage = string.Empty;
    public float rotSpeed = 5;
    /// <summary>
    /// Approximate spline length, the sum of ten chord lengths measured in Start.
    /// </summary>
    protected float simpleDistance = 0;
    PlaygroundSpline spline;

    /// <summary>
    /// Stops StartRide from registering the same enemy twice while it is riding.
    /// </summary>
    HashSet<Enemy_Controller> CurrentRiders;

    // enemies that are currently riding the spline
    private List<SplineUser> users = new List<SplineUser>();

    protected class SplineUser
    {
        public Enemy_Controller enemy;
        /// <summary>
        /// Normalized progress along the spline, kept in 0..1.
        /// </summary>
        public float time;
        /// <summary>
        /// Subtracted from every sampled spline point, so the rider follows a copy of the spline
        /// shifted to its entry position.
        /// </summary>
        public Vector3 Offset = Vector3.zero;
    }

    void Start()
    {
        spline = GetComponent<PlaygroundSpline>();
        if (spline == null)
            Debug.LogError("SplineRider needs spline component on gameobject", gameObject);

        if (spline.ControlPointCount < 2)
            Debug.LogError("SplineRider needs a start and destination", gameObject);

        // t takes the values 0, 0.1 ... 0.9, giving ten segments up to t = 1; a straight spline 20
        // units long yields a simpleDistance of about 20.
        for (float t = 0; t < .95; t += .1f)
            simpleDistance +=Vector3.Distance(spline.GetPoint(t), spline.GetPoint(t+.1f));
        
        CurrentRiders = new HashSet<Enemy_Controller>();
    }

    void FixedUpdate()
    {
        // Removals are gathered here and applied after the loop, so users is not changed while it
        // is being indexed.
        List<SplineUser> toRemove = null;
        for (int i = 0; i < users.Count; ++i)
        {
            SplineUser su = users[i];
            // With speed 1, simpleDistance 20 and a 0.02 s fixed step, time grows by 0.001 per
            // step, so the ride lasts 20 seconds.
            su.time += Time.fixedDeltaTime * (speed / simpleDistance);
            // clamp to 0->1
            su.time = Mathf.Clamp01(su.time);
            Enemy_Controller r = users[i].enemy;

            // A destroyed enemy compares equal to null in Unity, so its entry is queued for
            // removal.
            if (r == null)
            {
                if (toRemove != null)
                {
                    toRemove.Add(su);
                }
                else
                {
                    toRemove = new List<SplineUser>();
                    // remove this user from the list
                    toRemove.Add(su);
                }
                continue;
            }

            float t = Mathf.Clamp(users[i].time, 0.0f, 0.9999f); // DONT MAKE ONE OR UP VEC BREAK

            Vector3 destPos = spline.GetPoint(t) - su.Offset;  // actually get the position on the spline
    
            
            float Dist = Vector3.Distance(r.transform.position, destPos);

            if (Dist > FailThreshold)
            {
                if (toRemove != null)
                    {
                        toRemove.Add(su);
                    }
                 else
                    {
                        toRemove = new List<SplineUser>();
                        // remove this user from the list
                        toRemove.Add(su);
                    }
                continue;
            }

            // All three are zeroed on each step so the enemy's own movement does not fight the
            // ride.
            r.FallSpeed = 0; // zero out gravity
            r.ExternalForces = Vector3.zero;
            r.MotorThrottle = Vector3.zero;


            // update player's transform
            Vector3 diff = destPos - r.transform.position; // the diffference between the current position and the desired pos
           
            Vector3 FlatDiff = new Vector3(diff.x, 0, diff.z);
            
            // This look-ahead point is a tenth of the spline further on and only sets the facing
            // direction.
            float t2 = su.time + .1f;
            t2 = Mathf.Clamp(t2, 0.0f, 0.9999f); // DONT MAKE ONE OR UP VEC BREAK

            Vector3 Point = spline.GetPoint(t2);
            if (PointTowardsEndOnly)
            {
                Point = spline.GetPoint(.9999f);
            }


            Vector3 posn = Point - r.transform.position - su.Offset;
            posn.y = 0;
            // posn is flattened so the rider turns only about the vertical axis; the test avoids a
            // zero LookRotation and stops turning at the end.
            if (posn != Vector3.zero && su.time < .9999f)
            {
                // rotSpeed is the largest number of degrees turned in one fixed step.
                r.transform.rotation = Quaternion.RotateTowards(r.transform.rotation, Quaternion.LookRotation(posn, Vector3.up), rotSpeed);
            }
        

            // The whole difference is passed, so the rider jumps onto the target point each step,
            // limited only by collisions.
            users[i].enemy.CharacterController.Move(diff); // move the player towards the spline 
            

            // remove if complete
            if (su.time == 1)
            {
                // Reached only when time is exactly 1, which the earlier Clamp01 guarantees once
                // it overshoots.
                if (toRemove == null)
                {                   
                    toRemove = new List<SplineUser>();
                    toRemove.Add(su);
                }
                else
                {                    
                    toRemove.Add(su);
                }
                
            }
                
        }

        // remove riders at the end
        if (toRemove != null)
        {
            for(int i = 0; i < toRemove.Count; i++)
            {
                users.Remove(toRemove[i]);
                toRemove[i].enemy.StopSplineRide(EndMessage);
                // Dropping the enemy from CurrentRiders lets a later StartRide register it again.
                CurrentRiders.Remove(toRemove[i].enemy);
            }
        }
    }


    /// <summary>
    /// Called when a rider enters.
    /// </summary>
    public void StartRide(Enemy_Controller ec)
    {
        if (!CurrentRiders.Contains(ec))
            CurrentRiders.Add(ec);
        else
            return;

        SplineUser user = new SplineUser();
        user.enemy = ec;
        user.time = 0;
        // calculate offset
        Vector3 p1 = spline.GetPoint(1E-06f);
        Vector3 p2 = spline.GetPoint(.999999f);
        Vector3 nV1 = new Vector3(p1.x, 0, p1.z);
        Vector3 nV2 = new Vector3(p2.x, 0, p2.z);

        Vector3 NewPos = new Vector3(ec.transform.position.x, 0, ec.transform.position.z);
        

        // create a plane at the first vertex then intersect the two lines
        Plane plane = new Plane((nV2 - nV1).normalized, p1);
        float distance = -1;

        // first try the vector towards the destination
        Ray rayToEnd = new Ray(ec.transform.position, (NewPos - nV2).normalized);
        Ray rayToStart = new Ray(ec.transform.position, (nV2 - NewPos).normalized);


        // The plane passes through the start point and faces along the flat start-to-end
        // direction. Rays are cast from the enemy both ways along its flat line to the end. A ray
        // that hits in front of its origin sets Offset to the start point minus the hit point. If
        // neither ray hits, Offset stays zero, and a second hit overwrites the first. Example:
        // with start (0,0,0), end (0,0,10) and the enemy at (2,0,-1), the ray toward the end
        // crosses z = 0 near (1.82,0,0), so Offset is (-1.82,0,0).
        if (plane.Raycast(rayToEnd, out distance))
            user.Offset = p1 - rayToEnd.GetPoint(distance);
        if (plane.Raycast(rayToStart, out distance))
            user.Offset = p1 - rayToStart.GetPoint(distance);

        users.Add(user);
        ec.StartSplineRide(StartMessage);
    }
}
