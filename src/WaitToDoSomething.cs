/*
 * Runs an action after a delay using a coroutine on the singleton instance; a null action just
 * waits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// 等待会做某件事
/// </summary>
public class WaitToDoSomething:SingletonMono<WaitToDoSomething>
{
    /// <summary>
    /// Destroying or deactivating the instance stops pending waits.
    /// </summary>
    public void WaitForTimeToDo(float time, Action del)
    {
        StartCoroutine(WaitForTime(time, del));
    }
    IEnumerator WaitForTime(float time,Action del)
    {
        Debug.Log("等待"+time+"秒");
        //等待time时间
        yield return new WaitForSeconds(time);
        //判断是否有方法
        if (del != null)
        {
            //调用
            del();
        }
    }
}
