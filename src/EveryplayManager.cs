/*
 * Declares a singleton component that adds no fields or methods of its own.
 */
using UnityEngine;




public class EveryplayManager : Singleton<EveryplayManager> {
	
}
