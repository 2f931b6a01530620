/*
 * Registers this object's RectTransform in the shared Main data store under "linker_" plus a key,
 * so other code can find the rect by that key. OnEnable takes the key from the field, or else from
 * a ButtonControl's dataName.
 */
using UnityEngine;

namespace DalriVex.FlatArmy2
{
	/// <summary>
	/// Скрипт для работы со ссылкой. Биндит RectTransform в модель по определённой форме ключа.
	/// </summary>
	[ExecuteInEditMode]
	public class LinkerRect : MonoBehaviour
	{
		[SerializeField]
		protected string key = string.Empty;

		internal void SetRect(string format, params object[] args)
		{
			// The key is used as a format string, so a key containing braces but given no args can
			// throw.
			key = string.Format(format, args);
			if (Main.Instance != null)
			{
				Main.Instance.Data.Set(GetDataName(key), transform as RectTransform);
			}
		}

		void OnEnable()
		{
			ButtonControl button = GetComponent<ButtonControl>();
			if (button != null && string.IsNullOrEmpty(key))
			{
				key = button.dataName;
			}

			if (!string.IsNullOrEmpty(key))
			{
				SetRect(key);
			}
		}

		static public string GetDataName(string key)
		{
			return "linker_" + key;
		}
	}
}
