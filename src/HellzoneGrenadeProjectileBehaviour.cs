/*
 * Holds a homing grenade near its target until the owner's skill handler signals detonation, then
 * lets it fly in fast. Update fills in its references lazily: it retries each frame until the
 * ProjectileController reports an owner, then takes the owner's CharacterBody and the
 * DBZSkillEventHandler on its model transform.
 */
using DBZUtils;
using R2API;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Networking;
using RoR2.Projectile;

using UnityEngine;
using UnityEngine.Networking;

namespace Piccolo
{
	[RequireComponent(typeof(MissileController))]
	[RequireComponent(typeof(ProjectileSteerTowardTarget))]
	[RequireComponent(typeof(ProjectileTargetComponent))]
	[RequireComponent(typeof(ProjectileController))]
	internal class HellzoneGrenadeProjectileBehaviour : MonoBehaviour
	{
		[SerializeField]
		private MissileController missile;

		[SerializeField]
		private ProjectileSteerTowardTarget steer;

		[SerializeField]
		private ProjectileTargetComponent target;

		[SerializeField]
		private ProjectileController controller;

		[SerializeField]
		private GameObject owner;

		[SerializeField]
		private CharacterBody body;

		[SerializeField]
		private ModelLocator modelLocator;

		[SerializeField]
		private DBZSkillEventHandler skillEvent;

		private void OnEnable()
		{
		}

		private void Update()
		{
			// Once owner is set these lookups stop; until then they repeat every frame.
			if (!owner)
			{
				missile = gameObject.GetComponent<MissileController>();
				target = gameObject.GetComponent<ProjectileTargetComponent>();
				steer = gameObject.GetComponent<ProjectileSteerTowardTarget>();
				controller = gameObject.GetComponent<ProjectileController>();

				if (controller && controller.Networkowner)
				{
					owner = controller.owner;
					body = owner.GetComponent<CharacterBody>();

					if (body)
					{
						modelLocator = body.modelLocator;

						if (modelLocator && modelLocator.modelTransform)
						{
							skillEvent = modelLocator.modelTransform.GetComponent<DBZSkillEventHandler>();
						}
					}
				}
			}

			if (target.target)
			{
				var targetDistance = Vector3.Distance(transform.position, target.target.position);

				// Within 18 units the missile is pinned each frame by zeroing both its speed cap
				// and its rigidbody velocity.
				if (targetDistance <= 18f)
				{
					missile.maxVelocity = 0f;
					GetComponent<Rigidbody>().velocity = Vector3.zero;
				}
			}

			// This runs after the stop check, so once detonateHellzone is set, the 70 cap and
			// faster turning override the pin even within range.
			if (missile && skillEvent && skillEvent.detonateHellzone)
			{
				missile.maxVelocity = 70f;
				steer.rotationSpeed = 300f;
			}
		}
	}
}
