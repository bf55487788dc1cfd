/*
 * Gameplay event sent by the server to the owning client, made of an event kind, a related thing
 * ID and a float value. The server creates these from the spawned fish's event handlers. The
 * client applies each one to its PlayerController and looks up the other thing in the map by ID
 * where the event involves one.
 */
using System;
using Assets.Code;
using Assets.Code.GameLogic.Net.Packets;
using Assets.Code.Maps;
using LLNS;
using UnityEngine;
using Random = UnityEngine.Random;

public class EventPacket : PacketForPlayer
{
    #region Event enum

    /// <summary>
    /// Sent as one byte by ordinal, so reordering the members changes what the values on the wire
    /// mean.
    /// </summary>
    public enum Event
    {
        TakeDamage,
        Grow,
        TakeExperience,
        DealDamage,
        NewLevel,
        Stun,
    }

    #endregion

    public int id;
    public Event _event;

    public float value { get; set; }

    protected override int GetOpCode()
    {
        return 30;
    }

    protected override void enSerialize(ByteStream bytestream)
    {
        bytestream.AddByte((int) _event);
        bytestream.AddShort(id);
        // Read back in the same order: kind, ID, value.
        bytestream.AddFloat4B(value);
    }

    protected override void deSerialize(ByteStream bytestream)
    {
        _event = (Event) bytestream.GetUnsignedByte();
        id = bytestream.GetUnsignedShort();
        value = bytestream.GetFloat4B();
    }

    public override void Execute()
    {
        // Events that arrive before the client has a PlayerController are dropped.
        if (PlayerController.Instance == null)
            return;

        switch (_event)
        {
            case Event.TakeDamage:
                PlayerController.Instance.TakeDamage(value, (Map.Instance.Things[id] as ActiveThing));
                break;
            case Event.Grow:
                PlayerController.Instance.Grow(value);
                break;
            case Event.TakeExperience:
                // Experience is added only when the controller has a current entity.
                if (PlayerController.Instance.CurrentLivingEntity != null)
                    PlayerController.Instance.CurrentLivingEntity.Experience += value;
                break;
            case Event.DealDamage:
                PlayerController.Instance.DealDamage((Map.Instance.Things[id] as ActiveThing), value);
                break;
            case Event.Stun:
                PlayerController.Instance.Stun(value);
                break;
            case Event.NewLevel:
                // The value is sent as a float and 1 is added here; for example, a value of 2
                // calls LevelUp(3).
                PlayerController.Instance.LevelUp((int) (value + 1));
                break;
        }
    }
}
