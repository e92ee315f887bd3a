/*
 * Serializable data types for biome generation. Templates pair a biome type with weighted enemy
 * and object choices and with the biome types it conflicts with as a neighbour. Placed biomes hold
 * a type and a 2D position, and clumpers hold a position and a force. Map items pair an enemy or
 * object type with a Transform.
 */
using UnityEngine;

[System.Serializable]
public class BiomeEnemy
{
    public EEnemyTypes enemyType;
    public int weight;
    public BiomeEnemy(EEnemyTypes type, float weight)
    {
        this.enemyType = type;
        // The float weight is cast to int, which truncates toward zero, so 2.9 becomes 2; the
        // object constructor does the same.
        this.weight = (int)weight;
    }
}

[System.Serializable]
public class BiomeObject
{
    public EObjectTypes objectType;
    public int weight;
    public BiomeObject(EObjectTypes type, float weight)
    {
        this.objectType = type;
        this.weight = (int)weight;
    }
}

[System.Serializable]
public class BiomeTemplate
{
    public EBiomeTypes type;
    public BiomeEnemy[] enemies;
    public BiomeObject[] objects;
    public int weight;
    public EBiomeTypes[] conflictingNeighbors;
    public BiomeTemplate(EBiomeTypes type, BiomeEnemy[] enemies, BiomeObject[] objects, int weight, EBiomeTypes[] conflicts)
    {
        this.type = type;
        this.enemies = enemies;
        this.objects = objects;
        this.weight = weight;
        this.conflictingNeighbors = conflicts;
    }
}

[System.Serializable]
public class Biome
{
    public EBiomeTypes biomeType;
    public Vector2 position;

    public Biome(EBiomeTypes type, Vector2 position)
    {
        this.biomeType = type;
        this.position = position;
    }
}

[System.Serializable]
public class BiomeObjectClumper
{
    public Vector2 position;
    public float force;

    public BiomeObjectClumper(Vector2 position, float force) {
        this.position = position;
        this.force = force;
    }
}

[System.Serializable]
public class BiomeObjectMapItem
{
    public EObjectTypes type;
    public Transform @object;
}

[System.Serializable]
public class BiomeEnemyMapItem
{
    public EEnemyTypes type;
    public Transform @object;
}
