/*
 * Picks a fresh parser instance for a raw log. It asks RawDiveLogDescriminator to classify the
 * bytes, then maps each PNF version string to the parser built for that version.
 */
using System;

using Assets.Scripts.DiveLogParser.PNF;
using Assets.Scripts.ManifestParser;

namespace Assets.Scripts.DiveLogParser.Decider {
	public class RawDiveLogParserDecider {
		public static IDiveLogParser Decide(byte [] rawLog) {
			// Null is rejected here, before the discriminator is reached, with the same exception
			// type it would throw.
			if (rawLog == null) {
				throw new ArgumentNullException("Decider can't decide if there is no data to decide with!");
			}

			RawDiveLogType type = RawDiveLogDescriminator.WhatKindIsThis(rawLog);

			switch(type.Type) {
			case RawDiveLogType.PNF_V12:
				return new PetrelNativeLogV12Parser();

			case RawDiveLogType.PNF_V11:
				return new PetrelNativeLogV11Parser();

			case RawDiveLogType.PNF_V10:
				return new PetrelNativeLogV10Parser();

			case RawDiveLogType.PNF_V9:
				return new PetrelNativeLogV9Parser();

			case RawDiveLogType.PNF_V8:
				return new PetrelNativeLogV8Parser();

			case RawDiveLogType.PNF_V7:
				return new PetrelNativeLogV7Parser();

			case RawDiveLogType.SELECTIVE:
				return new PredatorStyleLogParser();

			// Any type string not listed falls back to the same parser as SELECTIVE, so Decide
			// never returns null.
			default:
				return new PredatorStyleLogParser();
			}
		}
	}
}
