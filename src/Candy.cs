/*
 * A falling candy spun to a random angle that, on its chosen trigger contact with a
 * "Doughnut"-tagged collider, stops falling and attaches to that collider's grandparent, unless it
 * ends up within 0.5 units of the collider's parent, where it is removed. Update deletes any candy
 * that drops below y = -2.5.
 */
using UnityEngine;

public class Candy : MonoBehaviour
{
    private void Start()
    {
        transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
        // Random.Range with ints excludes the max, so _stickContact is 1 to 9: the doughnut contact
        // on which this candy sticks.
        _stickContact = Random.Range(1,10);
    }
    private void Update()
    {
        if(transform.position.y<-2.5f)
        {
            Destroy(gameObject);
        }
    }
    private int _stickContact;
    private int _contactCount;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag=="Doughnut")
        {
            _contactCount++;
            // Equality means only the chosen contact sticks; fewer contacts leave the candy
            // falling until Update culls it.
            if(_contactCount==_stickContact)
            {
                GetComponent<Rigidbody2D>().gravityScale = 0;
                GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                // Parenting to the grandparent makes the candy follow that transform when it is
                // moved or scaled.
                transform.SetParent(collision.transform.parent.parent);
                GetComponent<SpriteRenderer>().sortingOrder = 20;
                float dis = Vector3.Distance(transform.position, collision.transform.parent.position);
                if (dis < 0.5f)
                {
                    Destroy(gameObject);
                }
            }            
            
        }
        
    }
}
