// Stand-in for the Google Mobile Ads plug-in: the two namespaces that GameManager names and never calls.
namespace GoogleMobileAds.Api { }
namespace GoogleMobileAds.Common { }
