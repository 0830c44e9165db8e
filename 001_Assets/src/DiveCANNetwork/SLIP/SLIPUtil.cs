/*
 * Frames byte arrays with SLIP: Encode escapes every END and ESC byte as a two-byte pair and
 * appends one END terminator, and Decode reverses this for the first non-empty frame in its input.
 * The methods share only the four marker constants, so any non-empty buffer from Encode decodes
 * back to the same bytes.
 */
using System;

namespace DiveCANNetwork.SLIP {
    public class SLIPUtil {
    const int END = 0xC0;
    const int ESC = 0xDB;
    const int ESC_END = 0xDC;
    const int ESC_ESC = 0xDD;

    public static byte[] Encode(byte[] data) {
        // Worst case is every byte doubling plus the terminator, e.g. three 0xC0 bytes need seven
        // slots; the resize below trims the unused tail.
        byte[] encoded = new byte[(data.Length * 2) + 1];
        int encodedPosition = 0;

        for (int i = 0 ; i < data.Length ; i ++) {
            switch (data[i]) {
                case END:
                    encoded[encodedPosition ++] = ESC;
                    encoded[encodedPosition ++] = ESC_END;
                    break;
                case ESC:
                    encoded[encodedPosition ++] = ESC;
                    encoded[encodedPosition ++] = ESC_ESC;
                    break;
                default:
                    encoded[encodedPosition ++] = data[i];
                    break;
            }
        }

        encoded[encodedPosition ++] = END;
        Array.Resize(ref encoded, encodedPosition);
        return encoded;
    }

    public static byte[] Decode(byte[] data) {
        if (data == null || data.Length < 1) {
            return null;
        }
        // Decoding never grows the data, so the input length is always enough room.
        byte[] decoded = new byte[data.Length];
        int decodedPosition = 0;

        for (int i = 0 ; i < data.Length ; i ++) {
            byte b = data[i];

                switch (b) {
                    case END:
                        // Leading END bytes are skipped, so empty frames never return; the first
                        // END after data ends the frame and any later bytes are ignored.
                        if (decodedPosition > 0) {
                            Array.Resize(ref decoded, decodedPosition);
                            return decoded;
                        } else {
                            continue;
                        }
                    case ESC:
                        i ++;
                        // An ESC as the final byte is a truncated escape and yields null.
                        if (i >= data.Length) {
                            return null;
                        }
                        b = data[i];
                        switch (b) {
                            case ESC_END:
                                decoded[decodedPosition ++] = END;
                                break;
                            case ESC_ESC:
                                decoded[decodedPosition ++] = ESC;
                                break;
                            // An unrecognised byte after ESC is kept and the ESC itself is
                            // dropped.
                            default:
                                decoded[decodedPosition ++] = data[i];
                                break;
                        }
                        break;
                    default:
                        decoded[decodedPosition ++] = data[i];
                        break;
                }
            
        }
        // Input with no closing END after data yields null, discarding what was decoded.
        return null;
    }
}
}
