/*
 * A Unity MonoBehaviour holding four private dictionaries from int keys to strings, each created
 * empty. Its constructor and FirstTutorialStep1 have empty bodies.
 */
using System.Collections.Generic;
using obsaren.game;
using UnityEngine;


public class TutorialData : MonoBehaviour
{
  private Dictionary<int,string> Tutorial1Steps = new Dictionary<int, string>();
  private Dictionary<int,string> Tutorial2Steps = new Dictionary<int, string>();
  private Dictionary<int,string> Tutorial3Steps = new Dictionary<int, string>();
  private Dictionary<int,string> Tutorial4Steps = new Dictionary<int, string>();

    public TutorialData()
    {
      
    }

    public void FirstTutorialStep1()
    {
       
    }
}
