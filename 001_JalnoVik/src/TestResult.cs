using CyroNix;
using JalnoVik.Game;
using UnityEngine;

public class TestResult : MonoBehaviour
{
  /// <summary>
  /// Result panel reference, assigned in the Inspector.
  /// </summary>
  public ResultPanel resultPanel;
  // Use this for initialization
  void Start()
  {
  }
}
