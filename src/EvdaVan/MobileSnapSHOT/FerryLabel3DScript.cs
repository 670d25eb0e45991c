/*
 * Keeps 3D ferry plan labels from overlapping. Each label looks up its plan's centre when it
 * starts. While its trigger overlaps an object whose name contains "Ferry 3D Label", it pushes
 * that other label along z once per frame, and which way depends on whose plan centre has the
 * larger z. The trigger callbacks only record the overlapped transform and a flag, so the push
 * itself happens in Update rather than in the physics callbacks. CenterPosition moves a label back
 * to its plan centre, and FerryLabelComparer orders labels by world z.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EvdaVan.MobileSnapSHOT
{

	/// <summary>
	/// Orders labels by world position z, ascending. With label1 at z 2 and label2 at z 5 the
	/// result is negative, so label1 sorts first.
	/// </summary>
	public class FerryLabelComparer : IComparer < GameObject >
	{
		public int Compare( GameObject label1, GameObject label2 )
		{

			Vector3 pos1 = label1.transform.position;
			Vector3 pos2 = label2.transform.position;
			return pos1.z.CompareTo( pos2.z );
		}
	}

	public class FerryLabel3DScript : MonoBehaviour
	{

		private FerryPlanLoader _ferryLoader;
		private static int _groupIDNumber = 0;

		[ SerializeField ]
		private int _groupID = -1;

		[ SerializeField ]
		private string _planName;

		[ SerializeField ]
		private Vector3 _planCenter;
		[ SerializeField ]
		private Vector3 _groupCenter;
		[ SerializeField ]
		private float _groupCenterDistance;

		[ SerializeField ]
		private bool _isTriggered = false;
		[ SerializeField ]
		private List < string > _othersNames;
		[ SerializeField ]
		private List < GameObject > _othersGameObjects;
		[ SerializeField ]
		private Dictionary < string, GameObject > _others = new Dictionary < string, GameObject >();

		public float AverageDistance;

		private bool _wasStay = false;
		private bool _wasZoom = false;
		private Vector3 _prevScale;
		private Transform _other;
		private float _prevCameraDistance;

		public string PlanName { get { return _planName; } }
		public Vector3 PlanCenter { get { return _planCenter; } }
		public int GroupID
		{
			get { return _groupID; }
			set { _groupID = value; }
		}
		public Vector3 GroupCenter { get { return _groupCenter; } }
		public float GroupCenterDistance { get { return _groupCenterDistance; } }
		public bool IsTriggered { get { return _isTriggered; } }
		public Dictionary < string, GameObject > Others { get { return _others; } }
		public List < string > OthersNames { get { return _othersNames; } }
		public List < GameObject > OthersGameObjects { get { return _othersGameObjects; } }

		void Start()
		{
			// Uses the label's TextMesh text as the plan name for the centre lookup.
			// FerryPlan.initialize3DPin sets that text to displayName right after instantiating
			// the pin, before Start can run, so the lookup key is the numbered display name.
			_ferryLoader = ConfigurationFilesLoader.FerryPlanLoader_Instance;
			_planName = GetComponent < TextMesh >().text;
			_planCenter = _ferryLoader.GetFerryPlanCenter( _planName );
		}

		void Update()
		{
			float cameraDistance = ConfigurationFilesLoader.CameraController_Instance.GetCameraDistance();

			// While overlapping another label, each frame each label of the pair pushes the other
			// by Label3DOffset.z times Labels3DScale. The label whose plan centre has the larger or
			// equal z pushes the other down; the other pushes it up.
			if( _wasStay )
			{
				// _other is whichever label the latest OnTriggerStay reported, so with several
				// overlaps only that one is pushed this frame. Example: Label3DOffset.z 0.5 and
				// Labels3DScale 2 move it 1 unit per frame until a trigger exit clears the flag.
				FerryLabel3DScript otherLabelScript = _other.GetComponent < FerryLabel3DScript >();
				if( _planCenter.z >= otherLabelScript.PlanCenter.z )
				{
					_other.position -= new Vector3( 0, 0, _ferryLoader.Label3DOffset.z * _ferryLoader.Labels3DScale );
				}
				else
				{
					_other.position += new Vector3( 0, 0, _ferryLoader.Label3DOffset.z * _ferryLoader.Labels3DScale );
				}
			}

			// _wasZoom becomes true when the camera distance has dropped since the previous frame.
			// It stays true until the next OnTriggerEnter with a label clears it.
			if( _prevCameraDistance > cameraDistance )
			{
				_wasZoom = true;
			}
			_prevCameraDistance = cameraDistance;
		}

		void OnTriggerEnter( Collider collider )
		{
			// Matching by name means every collider that is not a ferry 3D label is ignored here
			// and in the other trigger callbacks.
			if( collider.name.Contains( "Ferry 3D Label" ) )
			{
				_prevScale = transform.localScale;
				_wasZoom = false;
			}
		}

		void OnTriggerStay( Collider collider )
		{
			if( collider.name.Contains( "Ferry 3D Label" ) )
			{
				_other = collider.transform;
				_wasStay = true;
			}
		}

		void OnTriggerExit( Collider collider )
		{
			if( collider.name.Contains( "Ferry 3D Label" ) )
			{
				// Leaving any label clears the flag, even if another label still overlaps; the
				// next OnTriggerStay for that label sets it again.
				_wasStay = false;
			}
		}

		/// <summary>
		/// Undoes every push by moving the label back to the plan centre read in Start.
		/// </summary>
		public void CenterPosition()
		{
			transform.position = _planCenter;
		}

		private Vector3 CalcGroupCenter()
		{
			Vector3 center = transform.position;

			for( int i = 0 ; i < OthersGameObjects.Count ; i++ )
			{
				center += OthersGameObjects[ i ].transform.position;
			}

			return center / ( OthersGameObjects.Count + 1 );
		}

		private void CalcCenterDistance()
		{
			_groupCenterDistance = Mathf.Abs( transform.position.z - _groupCenter.z );
		}

		private void CalcAverageDistance()
		{
			for( int i = 0 ; i < OthersGameObjects.Count ; i++ )
			{
				AverageDistance += Mathf.Abs( transform.position.z - _othersGameObjects[ i ].transform.position.z );
			}
			if( _others.Count > 0 ){
				AverageDistance /= _othersGameObjects.Count;
			} else
			{
				AverageDistance = 0;
			}
		}

		private void SetOthersLists()
		{
			_othersNames = new List < string >( _others.Keys );
			_othersGameObjects = new List < GameObject >( _others.Values );

			_groupCenter = CalcGroupCenter();

			List < GameObject > _planGroup = OthersGameObjects;
			_planGroup.Add( gameObject );
		}
	}
}
