/*
 * Compares OfferType values. It treats two nulls as equal and a null against a non-null as
 * different. Otherwise it uses OfferType's == operator, and it hashes null to 0 so it can serve as
 * a dictionary or set comparer.
 */
using System.Collections.Generic;

namespace DraviBex.SharedLogic.Modules {
    
    internal class OfferTypeComparer : IEqualityComparer<OfferType> {

        public OfferTypeComparer() {
        }

        public bool Equals(OfferType x, OfferType y) {
            if (ReferenceEquals(x, y)) {
                return true;
            }
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) {
                return false;
            }
            return x == y;
        }

        public int GetHashCode(OfferType offer) {
            if (ReferenceEquals(offer, null)) {
                return 0;
            }

            return offer.GetHashCode();
        }
    }
}
