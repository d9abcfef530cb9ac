/*
 * Converts match messages to and from a flat byte layout so they can travel between the two
 * players. The constructor overload picked decides Type: (string, int, PowerupType) gives Swipe,
 * (string, int, string) gives Decide, (string, int[], int[]) gives Init, and (string, int) gives
 * End. Name never affects Type, so a Ping is built with the two-argument overload and then has
 * Type set by hand. ToByteArray writes the fields and the byte-array constructor reads them back
 * in the same fixed order, so any field added to one must be added to the other at the same
 * position.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Text;
using System;

public class MultiplayerMessage {
    public enum MessageType {
        Decide,
        Init,
        Swipe,
        End,
        Pause,
        Ping
    }

    public MessageType Type;
    /// <summary>
    /// Name and Id default to a single space rather than null because ToByteArray measures and
    /// encodes both strings, and a null string there would throw.
    /// </summary>
    public string Name = " ";
    public int Value;

    public string Id = " ";

    /// <summary>
    /// Either array may be null. It is then written as length 0, and reading a length of 0 leaves
    /// the field null again.
    /// </summary>
    public int[] PresetColors;
    public int[] ColorRange;

    public PowerupManager.PowerupType PowerupType;

    public MultiplayerMessage(string _name, int _value, PowerupManager.PowerupType _powerupType) {
        Type = MessageType.Swipe;

        Name = _name;
        Value = _value;
        PowerupType = _powerupType;
    }

    public MultiplayerMessage(string _name, int _value, string _id) {
        Type = MessageType.Decide;

        Name = _name;
        Value = _value;
        Id = _id;
    }

    public MultiplayerMessage(string _name, int[] _presetColors, int[] _colorRange) {
        Type = MessageType.Init;

        Name = _name;
        PresetColors = _presetColors;
        ColorRange = _colorRange;
    }

    /// <summary>
    /// Sets the name and the value.
    /// </summary>
    public MultiplayerMessage(string _name, int _value) {
        Type = MessageType.End;

        Name = _name;
        Value = _value;
    }

    /// <summary>
    /// Reads the layout ToByteArray writes, using the machine's byte order: type, name byte count,
    /// UTF-8 name, value, id byte count, UTF-8 id, preset count and ints, range count and ints,
    /// then powerup. A buffer that is cut short throws, either from BitConverter or from
    /// CheckLength.
    /// </summary>
    public MultiplayerMessage(byte[] byteArray) {
        UTF8Encoding u8 = new UTF8Encoding();
        int count = 0;

        Type = (MessageType)BitConverter.ToInt32(byteArray, count);
        count += 4;

        int nameLength = BitConverter.ToInt32(byteArray, count);
        count += 4;

        CheckLength(byteArray, count, nameLength, 1);
        Name = new string(u8.GetChars(byteArray, count, nameLength));
        count += nameLength;

        Value = BitConverter.ToInt32(byteArray, count);
        count += 4;

        int idLength = BitConverter.ToInt32(byteArray, count);
        count += 4;

        CheckLength(byteArray, count, idLength, 1);
        Id = new string(u8.GetChars(byteArray, count, idLength));
        count += idLength;

        int arraySize = BitConverter.ToInt32(byteArray, count);
        count += 4;

        // A count of zero or less skips the array and leaves it null, so a negative count can't
        // allocate anything.
        if (arraySize > 0) {
            CheckLength(byteArray, count, arraySize, 4);
            PresetColors = new int[arraySize];
            for (int i = 0; i < arraySize; i++) {
                PresetColors[i] = BitConverter.ToInt32(byteArray, count);
                count += 4;
            }
        }

        arraySize = BitConverter.ToInt32(byteArray, count);
        count += 4;

        if (arraySize > 0) {
            CheckLength(byteArray, count, arraySize, 4);
            ColorRange = new int[arraySize];
            for (int i = 0; i < arraySize; i++) {
                ColorRange[i] = BitConverter.ToInt32(byteArray, count);
                count += 4;
            }
        }

        PowerupType = (PowerupManager.PowerupType)BitConverter.ToInt32(byteArray, count);
        count += 4;
    }

    // Ensures a length read from the buffer fits in the bytes that remain.
    private static void CheckLength(byte[] byteArray, int offset, int length, int elementSize) {
        // Dividing the remaining bytes by the element size gives the largest count that fits. For
        // example, with 20 bytes, offset 12 and 4-byte ints, (20 - 12) / 4 = 2, so a count of 3
        // throws.
        if (length < 0 || length > (byteArray.Length - offset) / elementSize) {
            throw new ArgumentException("Length exceeds message size.");
        }
    }

    public override string ToString() {
        // Shows only type, name and value. Id, arrays and powerup are left out.
        return "MP_MESSAGE(" + Type + ", " + Name + ", " + Value + ")";
    }

	/// <summary>
	/// A Ping with Name "Ping", Id " " and no arrays comes to 33 bytes: 4 type, 4 + 4 name, 4
	/// value, 4 + 1 id, 4 preset count, 4 range count, 4 powerup.
	/// </summary>
	public byte[] ToByteArray() {
		UTF8Encoding u8 = new UTF8Encoding();
		List<byte> list = new List<byte>();

		list.AddRange(BitConverter.GetBytes((int)Type));

		byte[] nameLength = BitConverter.GetBytes(u8.GetByteCount(Name));
		byte[] nameString = u8.GetBytes(Name);

		list.AddRange(nameLength);
		list.AddRange(nameString);

		list.AddRange(BitConverter.GetBytes(Value));

		byte[] idLength = BitConverter.GetBytes(u8.GetByteCount(Id));
		byte[] idString = u8.GetBytes(Id);

		list.AddRange(idLength);
		list.AddRange(idString);

		// The count is always written, even for a null array, so the reader can find the following
		// fields.
		byte[] arraySize = BitConverter.GetBytes(PresetColors == null ? 0 : PresetColors.Length);
		list.AddRange(arraySize);

		if (PresetColors != null && PresetColors.Length > 0) {
			List<byte> generated = new List<byte>();

			for (int i = 0; i < PresetColors.Length; i++) {
				generated.AddRange(BitConverter.GetBytes(PresetColors[i]));
			}

			list.AddRange(generated);
		}


		arraySize = BitConverter.GetBytes(ColorRange == null ? 0 : ColorRange.Length);
		list.AddRange(arraySize);

		if (ColorRange != null && ColorRange.Length > 0) {
			List<byte> generated = new List<byte>();
			for (int i = 0; i < ColorRange.Length; i++) {
				generated.AddRange(BitConverter.GetBytes(ColorRange[i]));
			}

			list.AddRange(generated);
		}

		list.AddRange(BitConverter.GetBytes((int)PowerupType));

		return list.ToArray();
	}

    #region Equality
    public override int GetHashCode() {
        return base.GetHashCode();
    }
        
    /// <summary>
    /// Compares the cheap scalar fields first and only then the two arrays through
    /// Util.CompareIntArray.
    /// </summary>
    public override bool Equals(object obj) {
        MultiplayerMessage other = obj as MultiplayerMessage;

        if(other == null) return false;

        // Pre-check on values.
        if(this.Type != other.Type
        || this.Name != other.Name
        || this.Value != other.Value
        || this.Id != other.Id
        || this.PowerupType != other.PowerupType) {
            return false;
        }

        // Check on array values.
        if(!Util.CompareIntArray(this.PresetColors, other.PresetColors)
        || !Util.CompareIntArray(this.ColorRange, other.ColorRange)) {
            return false;
        }

        return true;
    }
    #endregion
}
