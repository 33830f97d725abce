// Replacement for the MagicaVoxel importer plug-in: reads .vox files into voxel GameObjects.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public struct MVVoxel
{
    public byte x;
    public byte y;
    public byte z;
    public byte colorIndex;

    public override string ToString()
    {
        return x + "," + y + "," + z + "," + colorIndex;
    }
}

public class MVMainChunk
{
    public int sizeX;
    public int sizeY;
    public int sizeZ;
    /// <summary>
    /// Without an RGBA chunk, every entry stays clear black here. The .vox format has such files
    /// use its default palette instead.
    /// </summary>
    public Color[] palatte = new Color[256];
    public List<MVVoxel> voxels = new List<MVVoxel>();
}

public static class MVImporter
{
    public static int[] colorCountArray = new int[256];
    public static List<int> usedPallate = new List<int>();

    // Reads the first model of the file; chunks are read one after another, so MAIN's children
    // follow its empty content and every chunk not needed is skipped by its content size.
    public static MVMainChunk LoadVOX(string path)
    {
        MVMainChunk chunk = new MVMainChunk();
        bool hasSize = false;
        bool hasVoxels = false;
        using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
        {
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "VOX ")
            {
                throw new InvalidDataException("Not a .vox file: " + path);
            }
            reader.ReadInt32();
            while (reader.BaseStream.Position + 12 <= reader.BaseStream.Length)
            {
                string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int contentSize = reader.ReadInt32();
                reader.ReadInt32();
                long end = reader.BaseStream.Position + contentSize;
                if (id == "SIZE" && !hasSize)
                {
                    chunk.sizeX = reader.ReadInt32();
                    chunk.sizeY = reader.ReadInt32();
                    chunk.sizeZ = reader.ReadInt32();
                    hasSize = true;
                }
                else if (id == "XYZI" && !hasVoxels)
                {
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        MVVoxel voxel = new MVVoxel();
                        voxel.x = reader.ReadByte();
                        voxel.y = reader.ReadByte();
                        voxel.z = reader.ReadByte();
                        voxel.colorIndex = reader.ReadByte();
                        chunk.voxels.Add(voxel);
                    }
                    hasVoxels = true;
                }
                else if (id == "RGBA")
                {
                    for (int i = 0; i < 256; i++)
                    {
                        byte[] c = reader.ReadBytes(4);
                        chunk.palatte[(i + 1) % 256] = new Color(c[0] / 255f, c[1] / 255f, c[2] / 255f, c[3] / 255f);
                    }
                }
                reader.BaseStream.Position = end;
            }
        }
        return chunk;
    }
}

public class MVVoxModelVoxel : MonoBehaviour
{
    public MVVoxel voxel;
}

public class MVVoxModel : MonoBehaviour
{
    public Material voxMaterial;
    public MVMainChunk vox;

    // Corners of a unit cube (bit 0 = x, bit 1 = y, bit 2 = z), four per face.
    static readonly int[] faceCorners = { 0, 4, 6, 2, 1, 3, 7, 5, 0, 1, 5, 4, 2, 6, 7, 3, 0, 2, 3, 1, 4, 5, 7, 6 };

    public void LoadVOXFile(string path, string unusedPath, bool unusedFlag)
    {
        vox = MVImporter.LoadVOX(path);
        MVImporter.colorCountArray = new int[256];
        MVImporter.usedPallate = new List<int>();
        for (int i = 0; i < vox.voxels.Count; i++)
        {
            MVImporter.colorCountArray[vox.voxels[i].colorIndex]++;
        }
        for (int i = 0; i < 256; i++)
        {
            if (MVImporter.colorCountArray[i] > 0)
            {
                MVImporter.usedPallate.Add(i);
            }
        }
        for (int i = 0; i < vox.voxels.Count; i++)
        {
            CreateVoxel(vox.voxels[i]);
        }
    }

    void CreateVoxel(MVVoxel voxel)
    {
        GameObject go = new GameObject("Voxel (" + voxel.x + ", " + voxel.y + ", " + voxel.z + ")");
        go.tag = "Cube";
        go.transform.SetParent(transform, false);
        // The file is z-up; Unity is y-up, so the file's z becomes the height.
        go.transform.localPosition = new Vector3(voxel.x - vox.sizeX / 2f + 0.5f, voxel.z - vox.sizeZ / 2f + 0.5f, voxel.y - vox.sizeY / 2f + 0.5f);

        Vector3[] vertices = new Vector3[24];
        Color[] colors = new Color[24];
        for (int i = 0; i < 24; i++)
        {
            int c = faceCorners[i];
            vertices[i] = new Vector3((c & 1) - 0.5f, ((c >> 1) & 1) - 0.5f, ((c >> 2) & 1) - 0.5f);
            colors[i] = vox.palatte[voxel.colorIndex];
        }
        Mesh mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.colors = colors;
        go.AddComponent<MeshFilter>().mesh = mesh;
        go.AddComponent<MeshRenderer>().material = voxMaterial;
        go.AddComponent<BoxCollider>();
        go.AddComponent<MVVoxModelVoxel>().voxel = voxel;
    }
}
