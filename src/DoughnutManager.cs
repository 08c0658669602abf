/*
 * Runs the doughnut decorating rounds as a scene singleton set in Awake. A colour click reaches
 * PlayBrushAnim, which fades in the matching colour layer and then has DoughnutUI show the candy
 * panel. A candy click reaches SprinkleCandy, which spawns candies for the length of the sprinkle
 * clip, plays the win effects and, 4 s later, either ends the game once four doughnuts are done or
 * parks the finished doughnut in a row and brings in a new one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DoughnutManager : MonoBehaviour
{
    public static DoughnutManager Instance;
    [SerializeField]
    private Animation _brushAnim;
    [SerializeField]
    private Transform _doughnutPre;
    private Transform _doughnut;
    [SerializeField]
    private Animation _sprinkleCandy;
    [SerializeField]
    private GameObject[] _candys;
    /// <summary>
    /// Number of finished doughnuts; the fourth one leads to game over.
    /// </summary>
    private int douCount;
    /// <summary>
    /// Parking spot for the next finished doughnut: it starts at (-4, 3) and moves 2.5 right each
    /// round, so doughnuts land at x = -4, -1.5 and 1.
    /// </summary>
    private Vector3 pos;
    private DoughnutUI _doughnutUI;

    void Awake()
    {
        Instance = this;
    }
    void Start ()
    {
        _doughnutUI = GameObject.Find("Canvas").GetComponent<DoughnutUI>();
        //植入甜甜圈
        CreateDoughnut();
        pos = new Vector3(-4, 3, 0);
    }

    //播放刷子动画
    public void PlayBrushAnim(string colorName)
    {
        _brushAnim.Play("刷子");
        // Waits 0.6 s into the brush animation; colorName must match a child of the doughnut
        // prefab.
        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(0.6f, () =>
        {
            //将所需要的颜色现实
            _doughnut.Find(colorName).GetComponent<SpriteRenderer>().DOFade(1, 2f).onComplete = () =>
              {
                  _doughnutUI.SetDecorate();
              };
        });
       
    }

    //播放撒糖果动画
    public void SprinkleCandy(int type)
    {
        // type indexes _candys; DoughnutUI passes 0, 1 or 2.
        GameObject go = Instantiate(_candys[type]);
        go.transform.SetParent(_sprinkleCandy.transform);
        go.transform.localPosition = Vector3.zero;
        _sprinkleCandy.Play("撒糖果");
        _sprinkleCandy.transform.GetComponentInChildren<DoughnutCandy>().StartInvoke();
        SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(_sprinkleCandy.clip.length, () =>
        {
            _sprinkleCandy.transform.GetComponentInChildren<DoughnutCandy>().StopInvoke();
            Singleton<AudioManager>.Instance.PlayEffect("闪亮5");
            GameObject.Find("胜利特效").GetComponent<ParticleSystem>().Play();
            douCount++;
            
            SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(4.0f, () =>
            {
                if (douCount >= 4)
                {                          
                    // Only a saved value of exactly 2 is raised to 3; other values stay as they
                    // are.
                    if (PlayerPrefs.GetInt("LevelSelection") == 2)
                    {
                        PlayerPrefs.SetInt("LevelSelection", 3);
                    }
                        MessageCenter.DispatchMessage("PLAY_GAMEOVER_ANIM",null);
                }
                else
                {
                    // These steps act on the finished doughnut, so they must come before
                    // CreateDoughnut, which replaces _doughnut with the new one.
                    _doughnut.Find("碰撞体").gameObject.SetActive(false);
                    _doughnut.DOMove(pos, 0.5f);
                    _doughnut.DOScale(0.5f, 0.5f);
                    _doughnutUI.SetColor();
                    CreateDoughnut();
                    pos.x += 2.5f;

                    // Destroy takes effect after the current frame, so childCount and GetChild
                    // stay stable while the loop removes the jar copy and any other children.
                    for (int i = 0; i < _sprinkleCandy.transform.childCount; i++)
                    {
                        Destroy(_sprinkleCandy.transform.GetChild(i).gameObject);
                    }
                }
            });
        });
    }


    //植入甜甜圈
    private void CreateDoughnut()
    {
        _doughnut = Instantiate(_doughnutPre);
       // The new doughnut slides along x to -2.5 over 0.5 s from wherever the prefab places it.
       _doughnut.DOMoveX(-2.5f, 0.5f);
    }
}
