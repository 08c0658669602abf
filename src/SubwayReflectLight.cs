/*
 * Repeats a light sweep without end. The object slides to local x 100 in one second and waits five
 * seconds. It then slides to -1000 in one second, waits eight seconds, jumps to (1000, 62) and
 * starts again.
 */
using DG.Tweening;
using UnityEngine;

public class SubwayReflectLight : MonoBehaviour
{
    private void Start()
    {
        Move();
    }

    private void Move()
    {
        transform.DOLocalMoveX(100, 1).onComplete = () => 
        {
            SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(5, () =>
            {
                transform.DOLocalMoveX(-1000, 1).onComplete = () =>
                {
                    SingletonMono<WaitToDoSomething>.Instance.WaitForTimeToDo(8, () =>
                    {
                        transform.localPosition=new Vector3(1000, 62, 0);
                        Move();
                    });
                };
            });
        };
    }
}
