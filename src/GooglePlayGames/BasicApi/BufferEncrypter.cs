/*
 * Delegate taking a direction flag and a byte buffer, returning the resulting bytes.
 */
namespace GooglePlayGames.BasicApi
{
	public delegate byte[] BufferEncrypter(bool encrypt, byte[] data);
}
