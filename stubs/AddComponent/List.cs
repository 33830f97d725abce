// Replacement for the AddComponent list view plug-in: one cell per item under this transform.
using System.Collections.Generic;
using UnityEngine;

namespace AddComponent
{
    public class List : MonoBehaviour
    {
        public delegate void OnItemLoadedHandler(ListItemBase item);

        public bool listCreated;
        public OnItemLoadedHandler onItemLoaded;

        ListItemBase prefab;
        List<ListItemBase> cells = new List<ListItemBase>();

        public void Create(int count, ListItemBase prefab)
        {
            this.prefab = prefab;
            Resize(count);
            listCreated = true;
            RefreshList();
        }

        public void RefreshList()
        {
            for (int i = 0; i < cells.Count; i++)
            {
                if (onItemLoaded != null)
                {
                    onItemLoaded(cells[i]);
                }
            }
        }

        public void RefreshList(int count)
        {
            Resize(count);
            RefreshList();
        }

        void Resize(int count)
        {
            while (cells.Count < count)
            {
                ListItemBase cell = Instantiate(prefab, transform);
                cell.gameObject.SetActive(true);
                cell.Index = cells.Count;
                cells.Add(cell);
            }
            while (cells.Count > count)
            {
                Destroy(cells[cells.Count - 1].gameObject);
                cells.RemoveAt(cells.Count - 1);
            }
        }
    }
}
