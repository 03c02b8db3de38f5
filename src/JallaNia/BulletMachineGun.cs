using UnityEngine;
using UnitySteer2D.Behaviors;
using PathologicalGames;
using ValriZo;

namespace JallaNia
{
    public class BulletMachineGun : BulletModel
    {
        public BulletMachineGun()
        {
        }

        // Use this for initialization
        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {

        }

    }
}
