/*
 * Soldier moved by a NavMeshAgent. Setting Team recolours its colorItems and sets agent speed, and
 * setting Target sends it to the target's position at that moment. MainScript warps each unit to
 * its origin tower before giving it a team and target.
 */
using UnityEngine;
using UnityEngine.AI;

public class Unit : MonoBehaviour
{
    private Transform target;
    public Transform Target 
    {
        get 
        { 
            return target;
        } 
        set
        {
            target = value;

            NavMeshAgent nma = GetComponent<NavMeshAgent>();
            // The destination is a snapshot of the target's position; later movement of the target
            // is not followed.
            nma.destination = target.position;
        } 
    }
    
    private Team team;
    public Team Team
    {
        get
        {
            return team;
        }
        set
        {
            team = value;
            SetTeam();
        }
    }

    public GameObject[] colorItems;

    public void Warp(Vector3 newPos)
    {
        NavMeshAgent nma = GetComponent<NavMeshAgent>();
        nma.Warp(newPos);
    }

    public void SetTeam()
    {
        foreach (GameObject item in colorItems)
        {
            item.GetComponent<Renderer>().material.color = team.teamColor;
        }
        NavMeshAgent nma = GetComponent<NavMeshAgent>();
        // For example, the default team speed of 1 gives an agent speed of 0.1.
        nma.speed = team.speed/10;
    }
}
