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
        protected override void Start()
        {
            base.Start();
        }

        // Update is called once per frame
        void Update()
        {

        }

    }
}
