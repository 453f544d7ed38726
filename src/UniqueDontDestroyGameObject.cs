/*
 * Keeps this object alive across scene loads by calling the DontDestroyOnLoad extension with true.
 */
using UnityEngine;

[DTools.Note("Компонент обеспечивает существование на всех сценах единственного экземпляра объекта с данным именем")]
public class UniqueDontDestroyGameObject : MonoBehaviour
{
	private void Awake()
	{
		gameObject.DontDestroyOnLoad(true);
	}
}
